/*
 * Sells pistol bullets for gems from a popup. Whoever opens the popup sets gemsCost and
 * bulletsCount, and their setters store the value and write the button and bullet labels. A buy
 * spends the gems through DataManager, adds the bullets through GameController and then closes.
 * With too few gems it opens the shop and stays open. The inherited _closed flag blocks further
 * buys once closing has begun.
 */
using UnityEngine;
using UnityEngine.UI;
using ELBELIA;

/// <summary>
/// Offers pistol bullets for gems when the pistol is empty.
/// </summary>
public class PopupTryGunController : PopupController
{
    [SerializeField]
    private RectTransform _contentTransform = null;
    [SerializeField]
    private Text _lblBulletsValue = null;
    [SerializeField]
    private Text _lblBtnBuy = null;

    private int _gemsCost;
    private int _bulletsCount;

    public int gemsCost
    {
        set
        {
            _gemsCost = value;
            _lblBtnBuy.text = "FOR " + value.ToString();
        }
    }
    public int bulletsCount
    {
        set
        {
            _bulletsCount = value;
            _lblBulletsValue.text = "+" + value.ToString();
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
                                     ScaleTo(0.9f, 0.1f).ScaleTo(1.5f, 0.2f, Easing.easeIn);
    }

    public void btnBuyPressed()
    {
        // The popup lives on until its fade-out ends, so without this a second press could charge
        // the gems twice.
        if (_closed)
            return;
        // Without enough gems the shop opens over this popup.
        if (DataManager.Instance.IncreaseGemsCountBy(-_gemsCost, true))
        {
            GameController.Instance.AddExtraBullets(BulletType.Bullet, _bulletsCount);
            // Closing follows the grant, and btnClosePressed sets _closed before the animation
            // starts.
            btnClosePressed();
        }
        else
        {
            GameController.Instance.ShowPopupShop();
        }
    }
}
