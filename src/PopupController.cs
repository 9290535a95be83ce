/*
 * Base for popups: on Escape, the topmost popup sets _closed and calls the overridable
 * btnClosePressed, only once, unless a loading screen or fullscreen ad is showing.
 */
using UnityEngine;

public class PopupController : MonoBehaviour
{
    protected bool _closed = false;

    private void Update()
    {
        if (_closed || GameController.Instance.loadingScreenVisible || DataManager.Instance.adFullscreenVisible || 
            !GameController.Instance.isTopPopup(gameObject))
            return;

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            _closed = true;
            btnClosePressed();
        }
    }

    public virtual void btnClosePressed()
    {

    }
}
