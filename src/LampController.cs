using System;
using UnityEngine;

/// <summary>
/// A lamp of a level: switched on by its LevelController, broken by a bullet's hit.
/// </summary>
public class LampController : MonoBehaviour
{
    public enum LampState { Off, On, Broken }

    public static event Action<LampState> OnLampStateChanged;

    [SerializeField]
    private Sprite _spriteOff = null;
    [SerializeField]
    private Sprite _spriteOn = null;

    private LampState _state = LampState.Off;

    public LampState state {
        get { return _state; }
        set {
            _state = value;
            GetComponent<SpriteRenderer>().sprite = _state == LampState.On ? _spriteOn : _spriteOff;
            if (OnLampStateChanged != null)
                OnLampStateChanged(_state);
        }
    }

    /// <summary>
    /// Only a lit lamp breaks: it shatters into the break effect and is hidden with its collider.
    /// </summary>
    public void Break()
    {
        if (_state != LampState.On)
            return;
        state = LampState.Broken;
        GameController.Instance.AddLampBreakeEffect(transform, GetComponent<PolygonCollider2D>());
        gameObject.SetActive(false);
    }

    // Only bullets move, so whatever hits a lamp is a bullet.
    private void OnCollisionEnter2D(Collision2D collision)
    {
        Break();
    }
}
