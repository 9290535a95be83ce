/*
 * Drives the entry and exit animations of a menu's settings button, shop button, progress bar and
 * play button through their Animator2D components. ResetContent snaps each element to its start
 * state, with the buttons parked at y 350 and the play button at scale zero and inactive.
 * AnimateContent then slides the shown buttons down to their configured positions and pops the
 * play button in, and HideContent sends them back. Inspector flags decide which elements take
 * part. The optional callback stored by the one-argument ResetContent overload is held until the
 * play button's pop-in reaches its peak.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using ELBELIA;

public class MenuController : MonoBehaviour
{
    [SerializeField]
    protected RectTransform btnPlay = null;
    [SerializeField]
    protected Text lblBtnPlay = null;
    [SerializeField]
    protected string btnPlayText = "";

    [SerializeField]
    protected RectTransform btnSettings = null;
    [SerializeField]
    private Vector2 btnSettingsPosition = Vector2.zero;

    [SerializeField]
    protected RectTransform progressBar = null;
    [SerializeField]
    private Vector2 progressBarPosition = Vector2.zero;

    [SerializeField]
    protected RectTransform btnShop = null;
    [SerializeField]
    private Vector2 btnShopPosition = Vector2.zero;

    /// <summary>
    /// Callback run from BtnPlayAnimationFinished; when null, nothing is called. Each call of the
    /// one-argument ResetContent overload replaces it.
    /// </summary>
    protected Action _animationFinished;

    [SerializeField]
    protected bool showBtnPlay = true;
    [SerializeField]
    protected bool showBtnSettings = true;
    [SerializeField]
    protected bool showProgressBar = true;
    [SerializeField]
    protected bool animateProgressBar = true;
    [SerializeField]
    protected bool showBtnShop = true;

    /// <summary>
    /// Overshoot distance: elements pass this far below their rest position before settling, so a
    /// rest of (0, -100) passes through (0, -120).
    /// </summary>
    protected float bounds = 20.0f;

    public void ResetContent(Action animationFinished = null)
    {
        // Stores the callback, with null clearing any earlier one, and then calls the virtual
        // ResetContent so that an override in a subclass also runs.
        _animationFinished = animationFinished;
        ResetContent();
    }

    public virtual void ResetContent()
    {
        // Parks the settings button at y 350, the same y HideContent returns it to, so
        // AnimateContent can slide it down from there; Activate takes the show flag, so a hidden
        // button stays inactive.
        btnSettings.gameObject.GetComponent<Animator2D>().
                     StopAllAnimations().
                     SetPosition(new Vector2(btnSettingsPosition.x, 350)).
                     Activate(showBtnSettings);

        progressBar.gameObject.GetComponent<Animator2D>().
                     StopAllAnimations().
                     SetPosition(progressBarPosition).
                     Activate(showProgressBar);

        // When animated, the bar is lifted back to y 350 and drops in after 0.1 s, overshooting by
        // bounds in 0.2 s and settling in 0.1 s; otherwise it stays at the position set just
        // above.
        if (showProgressBar && animateProgressBar)
        {
            progressBar.gameObject.GetComponent<Animator2D>().
                             SetPosition(new Vector2(progressBarPosition.x, 350)).
                             StartAnimation(false).
                             Delay(0.1f).
                             MoveTo(progressBarPosition + Vector2.down * bounds, 0.2f, Easing.easeOut).
                             MoveTo(progressBarPosition, 0.1f, Easing.easeIn);
        }

        btnShop.gameObject.GetComponent<Animator2D>().
                     StopAllAnimations().
                     SetPosition(new Vector2(btnShopPosition.x, 350)).
                     Activate(showBtnShop);

        // The play button always ends inactive at scale zero here, whatever showBtnPlay says; only
        // AnimateContent turns it on.
        btnPlay.gameObject.GetComponent<Animator2D>().
                StopAllAnimations().
                SetScale(0.0f).
                Activate(false);

        lblBtnPlay.text = btnPlayText;
    }

    /// <summary>
    /// Expects ResetContent to have run first, since each slide starts from wherever the element
    /// was left; each shown button moves for 0.3 s after a 0.1 s delay.
    /// </summary>
    public virtual void AnimateContent()
    {
        if (showBtnSettings)
        {
            btnSettings.gameObject.GetComponent<Animator2D>().
                         StartAnimation(false).
                         Delay(0.1f).
                         MoveTo(btnSettingsPosition + Vector2.down * bounds, 0.2f, Easing.easeOut).
                         MoveTo(btnSettingsPosition, 0.1f, Easing.easeIn);
        }

        if (showBtnShop)
        {
            btnShop.gameObject.GetComponent<Animator2D>().
                    StartAnimation(false).
                    Delay(0.1f).
                    MoveTo(btnShopPosition + Vector2.down * bounds, 0.2f, Easing.easeOut).
                    MoveTo(btnShopPosition, 0.1f, Easing.easeIn);
        }

        if (showBtnPlay)
        {
            // Pops from 0 to 1.05 in 0.2 s, fires BtnPlayAnimationFinished at the peak, then eases
            // back to 1.0 in 0.1 s, so the callback runs before the animation ends.
            btnPlay.gameObject.GetComponent<Animator2D>().Activate(true).
                    SetScale(0.0f).
                    StartAnimation(false).
                    ScaleTo(1.05f, 0.2f, Easing.easeOut).
                    PerformAction(BtnPlayAnimationFinished).
                    ScaleTo(1.0f, 0.1f, Easing.easeIn);
        }
    }

    /// <summary>
    /// Each shown button dips by bounds and then rises to y 350; the progress bar is left in place,
    /// and the play button shrinks to zero and is deactivated.
    /// </summary>
    public virtual void HideContent()
    {
        if (showBtnSettings)
        {
            btnSettings.gameObject.GetComponent<Animator2D>().
                         StartAnimation(false).
                         MoveTo(btnSettingsPosition + Vector2.down * bounds, 0.1f, Easing.easeOut).
                         MoveTo(new Vector2(btnSettingsPosition.x, 350), 0.2f, Easing.easeIn);
        }

        if (showBtnShop)
        {
            btnShop.gameObject.GetComponent<Animator2D>().
                    StartAnimation(false).
                    MoveTo(btnShopPosition + Vector2.down * bounds, 0.1f, Easing.easeOut).
                    MoveTo(new Vector2(btnShopPosition.x, 350), 0.2f, Easing.easeIn);
        }

        if (showBtnPlay)
        {
            btnPlay.gameObject.GetComponent<Animator2D>().
                    StartAnimation(false).
                    ScaleTo(1.05f, 0.1f, Easing.easeOut).
                    ScaleTo(0.0f, 0.2f, Easing.easeIn).
                    Deactivate(0.0f);
        }
    }

    /// <summary>
    /// The base version logs the event and invokes the stored callback if one is set; subclasses
    /// may override it.
    /// </summary>
    protected virtual void BtnPlayAnimationFinished()
    {
        Log.Magenta("MenuController: BtnPlayAnimationFinished");
        if (_animationFinished != null)
        {
            _animationFinished();
        }
    }

}
