/*
 * Popup that grants rewardValue gems, either directly when free is set or after the "p_open_chest"
 * rewarded ad, then flies its gem objects to the shop button. btnClosePressed animates the popup
 * out and passes closeCallback to the end of the content animation. The grant paths clear the
 * callback first, so it is handed on only when the popup closes without a reward.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using ELBELIA;

public class PopupFreeGemsController : PopupController
{
    [SerializeField]
    private RectTransform _contentTransform = null;
    [SerializeField]
    private GameObject _lblRewardValue = null;
    [SerializeField]
    private GameObject[] gems = null;

    [SerializeField]
    private GameObject _imgVideoIcon = null;

    private Action _closeCallback;
    private int _rewardValue;
    private bool _free;

    public Action closeCallback
    {
        set { _closeCallback = value; }
    }

    public int rewardValue
    {
        set
        {
            _rewardValue = value;
            _lblRewardValue.GetComponent<Text>().text = value.ToString() + " gems";
        }
    }

    public bool free
    {
        set
        {
            _free = value;
            // The video icon is shown only when the reward depends on the ad.
            _imgVideoIcon.SetActive(!value);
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
        _closed = true;
        GetComponent<Animator2D>().StopAllAnimations().StartAnimation(false).
                                          FadeTo(0.0f, 0.2f).PerformAction(GameController.Instance.PopupWillClose, 0.1f).Destroy();

        _contentTransform.gameObject.GetComponent<Animator2D>().StopAllAnimations().StartAnimation(false).
                                         ScaleTo(0.9f, 0.1f).ScaleTo(1.5f, 0.2f, Easing.easeIn).PerformAction(_closeCallback, 0.0f);
    }

    public void btnFreePressed()
    {
        if (_closed)
            return;
        if (_free)
        {
            _closeCallback = null;
            // The stored total is raised before AnimateGems, which starts the shop counter at that
            // total minus the reward, so the counter climbs from the old value.
            DataManager.Instance.IncreaseGemsCountBy(_rewardValue, false);
            GameController.Instance.popupContanerController.AnimateGems(gems, _rewardValue, 0.3f, true);
            btnClosePressed();
        }
        else
        {
            if (AdsManager.Instance.IsRewardedAdAvailable("p_open_chest"))
            {
                // The callback is cleared before the ad starts, so it is not passed on even if the
                // ad ends without a reward.
                _closeCallback = null;
                AdsManager.Instance.StartRewardedAd("p_open_chest", VideoFinished);
            }
            else
            {
                btnClosePressed();
            }
        }
    }

    private void VideoFinished(string rewardId, bool adRewardsReceived)
    {
        if (rewardId.Equals("p_open_chest") && adRewardsReceived)
        {
            DataManager.Instance.IncreaseGemsCountBy(_rewardValue, false);
            GameController.Instance.popupContanerController.AnimateGems(gems, _rewardValue, 0.3f, true);
        }
        // The popup closes whatever the ad outcome.
        btnClosePressed();
    }
}
