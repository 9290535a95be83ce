/*
 * Popup showing a gem reward; closing it flies its gem objects to the shop button and fades the
 * popup out.
 */
using UnityEngine;
using UnityEngine.UI;
using ELBELIA;

public class PopupRewardController : PopupController 
{
    [SerializeField]
    private RectTransform _contentTransform = null;
    [SerializeField]
    private GameObject _lblRewardValue = null;
    [SerializeField]
    private GameObject[] gems = null;

    private int _rewardValue;

    public int rewardValue
    {
        set
        {
            // The stored value is the amount that btnClosePressed later animates.
            _rewardValue = value;
            _lblRewardValue.GetComponent<Text>().text = value.ToString() + " gems";    
        }
    }

    private void Start()
    {
        GetComponent<Animator2D>().SetOpacity(0.0f).StartAnimation(false).
                                          FadeTo(0.8f, 0.2f);

        _contentTransform.gameObject.GetComponent<Animator2D>().SetScale(1.5f).StartAnimation(false).
                                         ScaleTo(0.9f, 0.2f, Easing.easeOut).ScaleTo(1.0f, 0.1f);
    }

    public override void btnClosePressed()
    {
        // AnimateGems starts the shop counter at DataManager's total minus _rewardValue, so the
        // reward must already be counted in that total; the gem objects are destroyed when they
        // land.
        GameController.Instance.popupContanerController.AnimateGems(gems, _rewardValue, 0.3f, true);

        GetComponent<Animator2D>().StopAllAnimations().StartAnimation(false).
                                   FadeTo(0.0f, 0.2f).PerformAction(GameController.Instance.PopupWillClose, 0.1f).Destroy();

        _contentTransform.gameObject.GetComponent<Animator2D>().StopAllAnimations().StartAnimation(false).
                                     ScaleTo(0.9f, 0.1f).ScaleTo(1.5f, 0.2f, Easing.easeIn);
    }
}
