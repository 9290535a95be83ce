/*
 * Rate-us popup with a fade-and-scale animation for opening and closing; the rate button opens the
 * address stored under the RSettings key dm.RateUsUrlA and then closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using ELBELIA;

public class PopupRateUsController : PopupController
{
    [SerializeField]
    private RectTransform _contentTransform = null;

    private void Start()
    {
        // The backdrop fades to 0.8 opacity while the content shrinks from 1.5, past 0.9, to 1.0
        // over 0.3 s.
        GetComponent<Animator2D>().SetOpacity(0.0f).StartAnimation(false).
                                   FadeTo(0.8f, 0.2f);

        _contentTransform.gameObject.GetComponent<Animator2D>().SetScale(1.5f).StartAnimation(false).
                                     ScaleTo(0.9f, 0.2f, Easing.easeOut).ScaleTo(1.0f, 0.1f);
    }

    public override void btnClosePressed()
    {
        GetComponent<Animator2D>().StopAllAnimations().StartAnimation(false).
                                   FadeTo(0.0f, 0.2f).PerformAction(GameController.Instance.PopupWillClose, 0.1f).Destroy();

        _contentTransform.gameObject.GetComponent<Animator2D>().StopAllAnimations().StartAnimation(false).
                                     ScaleTo(0.9f, 0.1f).ScaleTo(1.5f, 0.2f, Easing.easeIn);
    }

    public void btnRateUsPressed()
    {
        Application.OpenURL(RSettings.GetString("dm.RateUsUrlA"));
        btnClosePressed();
    }
}
