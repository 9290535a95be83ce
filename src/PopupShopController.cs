using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using ELBELIA;

/// <summary>
/// Lists the store's gem products. Gems and the loading screen follow the purchase through
/// DataManager, so the shop stays open.
/// </summary>
public class PopupShopController : PopupController
{
    [SerializeField]
    private RectTransform _contentTransform = null;
    /// <summary>
    /// Row i shows DataManager's product i; the label arrays run parallel to the rows.
    /// </summary>
    [SerializeField]
    private GameObject[] _items = null;
    [SerializeField]
    private Text[] _lblHeaders = null;
    [SerializeField]
    private Text[] _lblDescriptions = null;
    [SerializeField]
    private Text[] _lblPrices = null;

    private void Start()
    {
        Purchaser purchaser = HMSingleton<Purchaser>.Instance;
        Purchaser.ProductInfo[] products = DataManager.Instance.products;
        for (int i = 0; i < _items.Length; i++)
        {
            // A row hides when it has no product, the product is the subscription, or the store
            // has no price for it (not ready or not available).
            string cost = i < products.Length && products[i].productType != ProductType.Subscription ?
                          purchaser.ProductCost(products[i].productId) : null;
            _items[i].SetActive(cost != null);
            if (cost == null)
                continue;
            _lblHeaders[i].text = purchaser.ProductHeaderKey(i);
            _lblDescriptions[i].text = purchaser.ProductDescriptionKey(i);
            _lblPrices[i].text = cost;
        }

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

    public void btnBuyPressed(int index)
    {
        DataManager.Instance.BuyProduct(DataManager.Instance.products[index].productId);
    }

    public void btnSubscriptionPressed()
    {
        GameController.Instance.ShowSubscription();
    }
}
