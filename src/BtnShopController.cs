using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The shop button with the gem count; it does not open the shop while disabled (during play or a
/// popup).
/// </summary>
public class BtnShopController : MonoBehaviour
{
    [SerializeField]
    private Text _lblGems = null;

    [HideInInspector]
    public bool disabled;

    public void UpdateGemsValue(int value)
    {
        _lblGems.text = value.ToString();
    }

    public void btnShopPressed()
    {
        if (!disabled)
            GameController.Instance.ShowPopupShop();
    }
}
