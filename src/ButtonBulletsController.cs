/*
 * Switches a weapon button's look: activated shows the active background tinted with the scheme's
 * button colour and stops taps, deactivated shows the other background and takes taps.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonBulletsController : MonoBehaviour
{
    [SerializeField]
    private GameObject _activadedBg = null;

    [SerializeField]
    private GameObject _deactivadedBg = null;

    bool _activated = true;

    public bool activated
    {
        set
        {
            _activated = value;
            _activadedBg.SetActive(_activated);
            _deactivadedBg.SetActive(!_activated);
            if (_activated)
            {
                // The tint is set again on every activation, so a scheme change shows on the next
                // one.
                _activadedBg.GetComponent<Image>().color = DataManager.Instance.activeColorScheme.buttonsColor;
            }
            gameObject.GetComponent<Image>().raycastTarget = !value;
            gameObject.GetComponent<Button>().interactable = !value;
        }
    }
}
