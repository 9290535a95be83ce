/*
 * Gives a UI button a press animation and a press sound, driven by Unity pointer events. Awake
 * picks the starting state from the serialized flags. Setting the state clears the highlight and
 * turns raycasting and interactability on or off. Pointer down shrinks the content to 0.95 and
 * plays the sound. Release, or leaving while pressed, bounces it back through 1.05 to 1.
 */
using ELBELIA;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonExt : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    GameObject _content;

    [SerializeField]
    bool _disabled = false;

    [SerializeField]
    bool _selected = false;

    bool _highlighted;

    ButtonState _state;

    public ButtonState state
    {
        get
        {
            return _state;
        }

        set
        {
            _state = value;

            Highlight(false);

            gameObject.GetComponent<Image>().raycastTarget = _state != ButtonState.Disabled;
            gameObject.GetComponent<Button>().interactable = _state != ButtonState.Disabled;
        }
    }

    void Awake()
    {
        // Disabled wins over selected: with both flags set, the state is Disabled.
        state = _disabled ? ButtonState.Disabled : (_selected ? ButtonState.Selected : ButtonState.Normal);
    }

    /// <summary>
    /// Counts all descendants recursively; two children holding three grandchildren between them
    /// give 5.
    /// </summary>
    int CountChildren(Transform t)
    {
        int count = t.childCount;
        foreach (Transform tr in t)
        {
            count += CountChildren(tr);
        }
        return count;
    }

    void Highlight(bool highlight)
    {
        // Animates only when the highlight actually changes, so repeated calls don't restart the
        // animation.
        if (highlight && !_highlighted)
        {
            Animator2D animator = _content.GetComponent<Animator2D>();
            animator.StopAllAnimations().StartAnimation(false).ScaleTo(0.95f, 0.1f);
        }
        else if (!highlight && _highlighted)
        {
            Animator2D animator = _content.GetComponent<Animator2D>();
            animator.StopAllAnimations().StartAnimation(false).ScaleTo(1.05f, 0.1f).ScaleTo(1, 0.05f);
        }

        _highlighted = highlight;
    }

    /// <summary>
    /// Set only between pointer down and up, so enter and exit animate just during a press.
    /// </summary>
    bool _pressed = false;

    public void OnPointerDown(PointerEventData evd)
    {
        Highlight(true);
        _pressed = true;
        GameController.Instance.PlayGameEffect(GameEffect.ButtonPress);
    }

    public void OnPointerUp(PointerEventData evd)
    {
        Highlight(false);
        _pressed = false;
    }

    public void OnPointerEnter(PointerEventData evd)
    {
        if (_pressed)
        {
            Highlight(true);
        }
    }

    public void OnPointerExit(PointerEventData evd)
    {
        if (_pressed)
        {
            Highlight(false);
        }
    }
}
