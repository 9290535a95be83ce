/*
 * Extends the menu with a gems bar that fills one step per point of
 * DataManager.Instance.currentScore and pays out a reward on every tenth point. ResetContent works
 * out the previous and current step and sets the bar to the previous one. Once the animateGemsBar
 * setter is switched on, Update eases the fill toward the target each frame, pausing while a
 * fullscreen ad or popup is up. When the fill lands on a multiple of ten, the bar's gems fly to
 * the shop button through the popup container and the bar shrinks away.
 */
using UnityEngine;
using UnityEngine.UI;
using ELBELIA;

public class PassMenuController : MenuController
{
    [SerializeField]
    private GameObject _gemsBarProgress = null;
    [SerializeField]
    private Image _gemsBarProgressImage = null;
    [SerializeField]
    private RectTransform _gemsBar = null;
    [SerializeField]
    private RectTransform _gemsBarCircleTransform = null;
    [SerializeField]
    private RectTransform _btnShopContent = null;
    [SerializeField]
    private RectTransform _btnShopGemIcon = null;

    [SerializeField]
    private GameObject[] gems = null;
    [SerializeField]
    private Vector2[] gemsPositions = null;

    private bool _animateGemsBar = false;
    private float _gemsBarFillAmount;
    private float _gemsBarFillAmountTarget;
    private Vector2 _gemsBarCircleTargetPosition;

    public bool animateGemsBar
    {
        set { _animateGemsBar = value; }
    }

    public override void ResetContent()
    {
        base.ResetContent();

        Log.Magenta("PassMenuController: ResetContent");

        // Cleared so the fill stays still until a caller enables animateGemsBar again.
        _animateGemsBar = false;

        _gemsBarProgress.GetComponent<Animator2D>().Activate(true).StopAllAnimations().SetScale(1.0f);

        // A previous reward animation may have reparented and deactivated the gems, so each one is
        // moved back under the bar at its stored position; gemsPositions must be at least as long
        // as gems.
        for (int i = 0; i < gems.Length; ++i)
        {
            gems[i].transform.SetParent(_gemsBar);
            gems[i].GetComponent<RectTransform>().anchoredPosition = gemsPositions[i];
            gems[i].SetActive(true);
        }

        progressBar.gameObject.GetComponent<ProgressBarController>().autoCheckEnergy = false;
        progressBar.gameObject.GetComponent<ProgressBarController>().fillAmount = GameController.Instance.levelProgress;

        // The step already shown, from 0 to 9: a currentScore of 13 gives 2, and a currentScore of
        // 10 gives 9.
        int prevScore = (DataManager.Instance.currentScore - 1) % 10;
        Log.Magenta("PassMenuController: prevScore: " + prevScore);

        // The first step is 0.06 and each later step adds 0.091. For prevScore 2 the bar starts at
        // 0.151 and targets 0.242; prevScore 0 starts empty and targets 0.06, and prevScore 9
        // targets a full bar.
        _gemsBarFillAmount = prevScore == 0 ? 0.0f : 0.06f + (prevScore - 1) * 0.091f;
        _gemsBarFillAmountTarget = prevScore == 9 ? 1.0f : 0.06f + prevScore * 0.091f;

        Log.Magenta("PassMenuController: _gemsBarFillAmount: " + _gemsBarFillAmount);
        Log.Magenta("PassMenuController: _gemsBarFillAmountTarget: " + _gemsBarFillAmountTarget);

        // The circle marks the last filled step, with steps 64 units apart starting at x 22. For
        // prevScore 2 it is shown at x 86 and moves to 150 when the fill arrives; at prevScore 0
        // it stays hidden.
        _gemsBarCircleTransform.gameObject.SetActive(prevScore > 0);
        _gemsBarCircleTransform.anchoredPosition = new Vector2(22.0f + (prevScore - 1) *  64.0f, 0.0f);
        _gemsBarCircleTargetPosition = new Vector2(22.0f + prevScore * 64.0f, 0.0f);

        // On the reward step, the shop button shows the count minus the reward, so that the gem
        // animation started from Update can count it back up.
        if (prevScore == 9) {
            int gemsLastCount = DataManager.Instance.gemsCount - RSettings.GetInt("dm.PassLevelsReward");
            btnShop.gameObject.GetComponent<BtnShopController>().UpdateGemsValue(gemsLastCount);
        }

        _gemsBarProgressImage.fillAmount = _gemsBarFillAmount;
    }

    private void Update()
    {
        if (_animateGemsBar && !DataManager.Instance.adFullscreenVisible && !GameController.Instance.popupVisible &&
            _gemsBarFillAmount != _gemsBarFillAmountTarget)
        {

            // Within 0.005 the fill snaps to the target and the circle reappears at its new place;
            // because the snap makes both values equal, this branch runs once per reset.
            if (Mathf.Abs(_gemsBarFillAmount - _gemsBarFillAmountTarget) < 0.005f)
            {
                _gemsBarCircleTransform.anchoredPosition = _gemsBarCircleTargetPosition;
                _gemsBarCircleTransform.gameObject.SetActive(true);
                _gemsBarFillAmount = _gemsBarFillAmountTarget;

                if (DataManager.Instance.currentScore % 10 == 0)
                {
                    GameController.Instance.popupContanerController.AnimateGems(gems, RSettings.GetInt("dm.PassLevelsReward"), 0.0f, false);
                    _gemsBarProgress.GetComponent<Animator2D>().StartAnimation(false).Delay(0.3f).ScaleTo(1.2f, 0.1f, Easing.easeOut).ScaleTo(0.0f, 0.2f, Easing.easeIn).Deactivate(0.0f);
                }
            }
            else
            {
                _gemsBarCircleTransform.gameObject.SetActive(false);
                // Closes 10% of the remaining gap per frame, so the speed depends on the frame
                // rate; the circle stays hidden while the bar fills.
                _gemsBarFillAmount = Mathf.Lerp(_gemsBarFillAmount, _gemsBarFillAmountTarget, 0.1f);
            }

            _gemsBarProgressImage.fillAmount = _gemsBarFillAmount;
        }
    }
}
