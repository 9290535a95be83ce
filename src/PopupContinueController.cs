/*
 * Popup offering extra bullets of one type, paid for either with gems or by watching the
 * "p_revive" rewarded ad. The caller sets bulletType, bulletsCount and gemsCost to fill the icon
 * and labels. Start animates the popup in and picks which buttons to show by ad availability. A
 * purchase or a rewarded ad adds the bullets through GameController, closes the popup and sends an
 * analytics event. Closing without buying sends a rejection event, and too few gems opens the
 * shop.
 */
using UnityEngine;
using UnityEngine.UI;
using ELBELIA;
using System.Collections.Generic;

public class PopupContinueController : PopupController
{
    [SerializeField]
    private RectTransform _contentTransform = null;
    [SerializeField]
    private GameObject _btnFree = null;
    [SerializeField]
    private GameObject _btnForGems = null;
    [SerializeField]
    private GameObject _btnForGemsBig = null;
    [SerializeField]
    private GameObject _lblBulletsValue = null;
    [SerializeField]
    private GameObject _lblBtnForGems = null;
    [SerializeField]
    private GameObject _lblBtnForGemsBig = null;
    [SerializeField]
    private Image _iconBullet = null;
    [SerializeField]
    private Sprite[] _spritesBullest = null;

    private BulletType _bulletType;
    private int _bulletsCount;
    private int _gemsCost;

    public BulletType bulletType
    {
        set
        {
            _bulletType = value;
            // The enum's integer value indexes _spritesBullest, so the array order must follow
            // BulletType.
            _iconBullet.sprite = _spritesBullest[(int)value];
            _iconBullet.SetNativeSize();
        }
    }
    public int bulletsCount
    {
        set
        {
            _bulletsCount = value;
            _lblBulletsValue.GetComponent<Text>().text = "+" + value.ToString();
        }
    }
    public int gemsCost
    {
        set
        {
            _gemsCost = value;
            _lblBtnForGems.GetComponent<Text>().text = "OR FOR " + value.ToString();
            _lblBtnForGemsBig.GetComponent<Text>().text = "FOR " + value.ToString();
        }
    }

    private void Start()
    {
        // The backdrop fades to 0.8 opacity while the content shrinks from 1.5, past 0.9, to 1.0.
        GetComponent<Animator2D>().SetOpacity(0.0f).StartAnimation(false).
                                   FadeTo(0.8f, 0.2f);

        _contentTransform.gameObject.GetComponent<Animator2D>().SetScale(1.5f).StartAnimation(false).
                                     ScaleTo(0.9f, 0.2f, Easing.easeOut).ScaleTo(1.0f, 0.1f);
                                  
        UpdateButtons();
    }

    private void UpdateButtons()
    {
        // With an ad ready, the free button and the small gems button are shown; without one, only
        // the big gems button appears, so a gem option is always offered.
        bool available = AdsManager.Instance.IsRewardedAdAvailable("p_revive");
        _btnFree.SetActive(available);
        _btnForGems.SetActive(available);
        _btnForGemsBig.SetActive(!available);

    }

    private void ClosePopup() {
        // Set first so that btnForGemsPressed ignores presses during the close animation and the
        // base Update stops reacting to Escape.
        _closed = true;
        GetComponent<Animator2D>().StopAllAnimations().StartAnimation(false).
                                   FadeTo(0.0f, 0.2f).PerformAction(GameController.Instance.PopupWillClose, 0.1f).Destroy();

        _contentTransform.gameObject.GetComponent<Animator2D>().StopAllAnimations().StartAnimation(false).
                                     ScaleTo(0.9f, 0.1f).ScaleTo(1.5f, 0.2f, Easing.easeIn);
    }

    private void AddBulletsAndClose(bool free)
    {
        GameController.Instance.AddExtraBullets(_bulletType, _bulletsCount);

        ClosePopup();

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add(AnalyticsKeys.parameter_key_level_id, DataManager.Instance.activeLevel.ToString());
        // The type parameter records whether the bullets came from the video or were bought with
        // gems.
        parameters.Add(AnalyticsKeys.parameter_key_type, free ? AnalyticsKeys.parameter_type_video : AnalyticsKeys.parameter_type_gems);
        AdsManager.Instance.TrackEvent(AnalyticsKeys.continue_pressed, parameters, AnalyticsNetwork.ForAnalytics);
    }

    public override void btnClosePressed()
    {
        ClosePopup();
        AdsManager.Instance.TrackEvent(AnalyticsKeys.continue_rejected, AnalyticsKeys.Parameters(
            AnalyticsKeys.parameter_key_level_id, DataManager.Instance.activeLevel.ToString()), AnalyticsNetwork.ForAnalytics);
    }

    public void btnForGemsPressed()
    {
        if (_closed)
            return;
        // When IncreaseGemsCountBy returns false, the popup stays open and the shop is shown
        // instead.
        if (DataManager.Instance.IncreaseGemsCountBy(-_gemsCost, true))
        {
            AddBulletsAndClose(false);
        }
        else
        {
            GameController.Instance.ShowPopupShop();
        }
    }

    public void btnFreePressed()
    {
        // Availability is checked again because it may have changed since the buttons were laid
        // out; if the ad is gone, the buttons are refreshed instead.
        if (AdsManager.Instance.IsRewardedAdAvailable("p_revive"))
        {
            AdsManager.Instance.StartRewardedAd("p_revive", VideoFinished);
        }
        else
        {
            UpdateButtons();
        }
    }

    private void VideoFinished(string rewardId, bool adRewardsReceived)
    {
        // Bullets are granted only when the callback is for "p_revive" and the reward was
        // received; otherwise the popup stays open with refreshed buttons.
        if (rewardId.Equals("p_revive") && adRewardsReceived)
        {
            AddBulletsAndClose(true);
        }
        else
        {
            UpdateButtons();
        }
    }
}
