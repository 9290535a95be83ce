using ELBELIA;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonBulletsController : MonoBehaviour
{
    [SerializeField]
    private GameObject _activadedBg = null;

    [SerializeField]
    private GameObject _deactivadedBg = null;

    /// <summary>
    /// Starts true but visuals only update when the setter runs.
    /// </summary>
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
                // Colour is reapplied on each activation so a changed colour scheme shows up.
                _activadedBg.GetComponent<Image>().color = DataManager.Instance.activeColorScheme.buttonsColor;
            }
            // An active toggle is shown as chosen and cannot be clicked again; only the inactive
            // one accepts input.
            gameObject.GetComponent<Image>().raycastTarget = !value;
            gameObject.GetComponent<Button>().interactable = !value;
        }
    }
}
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

            // Any state change drops the pressed look, so a button disabled mid-press returns to
            // full size.
            Highlight(false);

            gameObject.GetComponent<Image>().raycastTarget = _state != ButtonState.Disabled;
            gameObject.GetComponent<Button>().interactable = _state != ButtonState.Disabled;
        }
    }

    void Awake()
    {
        // Disabled takes priority over Selected when both are ticked.
        state = _disabled ? ButtonState.Disabled : (_selected ? ButtonState.Selected : ButtonState.Normal);
    }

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
        if (highlight && !_highlighted)
        {
            Animator2D animator = _content.GetComponent<Animator2D>();
            // StopAllAnimations first so a quick press after release cancels the bounce instead of
            // stacking scales.
            animator.StopAllAnimations().StartAnimation(false).ScaleTo(0.95f, 0.1f);
        }
        else if (!highlight && _highlighted)
        {
            Animator2D animator = _content.GetComponent<Animator2D>();
            // Overshoots to 1.05 then settles at 1 for the release bounce.
            animator.StopAllAnimations().StartAnimation(false).ScaleTo(1.05f, 0.1f).ScaleTo(1, 0.05f);
        }

        _highlighted = highlight;
    }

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

    /// <summary>
    /// Re-entering while still held shrinks the button again; without _pressed a plain hover would
    /// shrink it.
    /// </summary>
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
public class DiamondController : MonoBehaviour {

    [SerializeField]
    GameObject _effect = null;

    [SerializeField]
    SpriteRenderer _effectSpriteRenderer = null;

    [SerializeField]
    Sprite[] _effectSprites = null;

    float _effectCooldown;
    float _effectFrame;

    // Use this for initialization
    void Start () {
        // Random first delay keeps several gems from sparkling in step.
        _effectCooldown = Random.Range(2.0f, 3.0f);
    }
	
	// Update is called once per frame
	void Update () {
	    if(_effect.activeSelf)
        {
            // Advances at 20 frames per second of game time; e.g. after 0.1 s the index is 2, so a
            // 12-sprite strip finishes in 0.6 s.
            _effectFrame += Time.deltaTime * 20.0f;

            int frameNum = (int)_effectFrame;

            if (frameNum < _effectSprites.Length)
            {
                _effectSpriteRenderer.sprite = _effectSprites[frameNum];
            }
            else
            {
                _effect.SetActive(false);
            }
        } 

        _effectCooldown -= Time.deltaTime;

        // A new sparkle restarts from frame 0 even if the previous one is still playing, so the
        // cooldown of 2 to 3 s must stay longer than the strip's run time to avoid cut-off
        // sparkles.
        if(_effectCooldown <= 0.0f)
        {
            _effectCooldown = Random.Range(2.0f, 3.0f);
            _effect.SetActive(true);
            _effectSpriteRenderer.sprite = _effectSprites[0];
            _effectFrame = 0;
        }
	}
}



public class EffectController : MonoBehaviour {

	public void RemoveSelf()
    {
        Destroy(gameObject);
    }
}
