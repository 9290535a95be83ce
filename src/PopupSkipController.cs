using UnityEngine;
using UnityEngine.UI;
using ELBELIA;

/// <summary>
/// Offers to skip the level for gems after enough failed tries. Closing it ends the round as lost.
/// </summary>
public class PopupSkipController : PopupController
{
    [SerializeField]
    private RectTransform _contentTransform = null;
    [SerializeField]
    private Text _lblBtnSkip = null;

    private int _gemsCost;

    public int gemsCost
    {
        set
        {
            _gemsCost = value;
            _lblBtnSkip.text = "SKIP FOR " + value.ToString();
        }
    }

    private void Start()
    {
        GetComponent<Animator2D>().SetOpacity(0.0f).StartAnimation(false).
                                   FadeTo(0.8f, 0.2f);

        _contentTransform.gameObject.GetComponent<Animator2D>().SetScale(1.5f).StartAnimation(false).
                                     ScaleTo(0.9f, 0.2f, Easing.easeOut).ScaleTo(1.0f, 0.1f);
    }

    private void ClosePopup()
    {
        _closed = true;
        GetComponent<Animator2D>().StopAllAnimations().StartAnimation(false).
                                   FadeTo(0.0f, 0.2f).PerformAction(GameController.Instance.PopupWillClose, 0.1f).Destroy();

        _contentTransform.gameObject.GetComponent<Animator2D>().StopAllAnimations().StartAnimation(false).
                                     ScaleTo(0.9f, 0.1f).ScaleTo(1.5f, 0.2f, Easing.easeIn);
    }

    /// <summary>
    /// LoseLevel showed this popup instead of ending the round, so a close without skipping ends it.
    /// </summary>
    public override void btnClosePressed()
    {
        ClosePopup();
        GameController.Instance.SetGameState(GameState.Lose, 0.5f);
    }

    public void btnSkipPressed()
    {
        if (_closed)
            return;
        // Without enough gems the shop opens over this popup, which stays for when the shop closes.
        if (DataManager.Instance.IncreaseGemsCountBy(-_gemsCost, true))
        {
            ClosePopup();
            GameController.Instance.SkipLevel();
        }
        else
        {
            GameController.Instance.ShowPopupShop();
        }
    }
}
