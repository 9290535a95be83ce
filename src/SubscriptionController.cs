/*
 * Shows the subscription offer with its store price, which Start reads once from Purchaser.
 * Subscribing hands the product id to DataManager.BuyProduct and does nothing more itself. While
 * enabled, the popup listens to Purchaser.OnProductPurchased and closes when the purchased id
 * matches the subscription id, so a purchase of any other product leaves it open. The terms and
 * privacy buttons open links read from RSettings.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using ELBELIA;

/// <summary>
/// Offers the subscription. It closes once the store reports the subscription bought; a failed
/// purchase leaves it open.
/// </summary>
public class SubscriptionController : PopupController
{
    [SerializeField]
    private RectTransform _contentTransform = null;
    [SerializeField]
    private GameObject _btnNoThanks = null;
    [SerializeField]
    private Text _lblPrice = null;

    /// <summary>
    /// The one-button offer (shown at launch) has no "no, thanks" button.
    /// </summary>
    public bool isOneButtonOffer
    {
        // True hides the "no, thanks" button; false shows it again.
        set { _btnNoThanks.SetActive(!value); }
    }

    private void Start()
    {
        _lblPrice.text = HMSingleton<Purchaser>.Instance.ProductCost(DataManager.Instance.SubscriptionProductId);

        GetComponent<Animator2D>().SetOpacity(0.0f).StartAnimation(false).
                                   FadeTo(0.8f, 0.2f);

        _contentTransform.gameObject.GetComponent<Animator2D>().SetScale(1.5f).StartAnimation(false).
                                     ScaleTo(0.9f, 0.2f, Easing.easeOut).ScaleTo(1.0f, 0.1f);
    }

    private void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable keeps the static event from calling a
        // disabled or destroyed popup.
        Purchaser.OnProductPurchased += OnProductPurchased;
    }

    private void OnDisable()
    {
        Purchaser.OnProductPurchased -= OnProductPurchased;
    }

    private void OnProductPurchased(Product product)
    {
        // The ids must match exactly, so a gem purchase finishing while this popup is open is
        // ignored.
        if (product.definition.id.Equals(DataManager.Instance.SubscriptionProductId))
            btnClosePressed();
    }

    public override void btnClosePressed()
    {
        // The backdrop fades out while the content shrinks back from full size to 1.5.
        // PopupWillClose is queued in the chain before the object is destroyed.
        GetComponent<Animator2D>().StopAllAnimations().StartAnimation(false).
                                   FadeTo(0.0f, 0.2f).PerformAction(GameController.Instance.PopupWillClose, 0.1f).Destroy();

        _contentTransform.gameObject.GetComponent<Animator2D>().StopAllAnimations().StartAnimation(false).
                                     ScaleTo(0.9f, 0.1f).ScaleTo(1.5f, 0.2f, Easing.easeIn);
    }

    public void btnSubscribePressed()
    {
        DataManager.Instance.BuyProduct(DataManager.Instance.SubscriptionProductId);
    }

    public void btnTermsPressed()
    {
        Application.OpenURL(RSettings.GetString(RSettings.LinkTerms));
    }

    public void btnPrivacyPressed()
    {
        Application.OpenURL(RSettings.GetString(RSettings.LinkPrivacy));
    }
}
