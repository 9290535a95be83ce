using System;
using System.Collections.Generic;
using UnityEngine;
using ELBELIA;

/// <summary>
/// A ball, shuriken, bomb or pistol shot. Held in the goo until thrown; then flies under gravity,
/// bounces off the screen's sides and the obstacles, breaks lamps and leaves below the screen.
/// </summary>
public class BulletController : MonoBehaviour
{
    public static event Action<Vector2, bool> OnBulletCollided;

    public BulletType type;
    [SerializeField]
    private float _minSpeed = 8f;
    [SerializeField]
    private float _maxSpeed = 20f;

    // The multipliers this bullet has passed; copies made by CreateBullets inherit the list, so a
    // multiplier does not multiply its own copies again.
    [HideInInspector]
    public List<BonusController> bonuses = new List<BonusController>();

    private Rigidbody2D _body;

    public Vector3 direction {
        get { return _body.velocity.normalized; }
    }

    public float speedFactor { get; private set; }

    public float scale {
        set { GetComponent<Animator2D>().SetScale(value).StartAnimation().ScaleTo(1f, 0.2f, Easing.easeOut); }
    }

    private void Awake()
    {
        _body = GetComponent<Rigidbody2D>();
    }

    private void OnEnable()
    {
        GameController.OnGameResetted += MarkToDestroy;
    }

    private void OnDisable()
    {
        GameController.OnGameResetted -= MarkToDestroy;
    }

    public void Throw(Vector3 direction, float speedFactor, int index = 0)
    {
        this.speedFactor = speedFactor;
        transform.SetParent(null);
        _body.simulated = true;
        _body.velocity = direction * Mathf.Lerp(_minSpeed, _maxSpeed, speedFactor);
    }

    public void MarkToDestroy()
    {
        Destroy(gameObject);
    }

    private void Update()
    {
        // Bounces off the screen's sides when moving outward; once thrown, gone below the bottom, or
        // above the top with no gravity to bring it back (a pistol shot).
        Vector3 viewport = Camera.main.WorldToViewportPoint(transform.position);
        if (viewport.x < 0f && _body.velocity.x < 0f || viewport.x > 1f && _body.velocity.x > 0f) {
            _body.velocity = new Vector2(-_body.velocity.x, _body.velocity.y);
            GameController.Instance.PlayGameEffect(GameEffect.BulletBounceScreen);
        }
        if (_body.simulated && (viewport.y < 0f || viewport.y > 1f && _body.gravityScale == 0f))
            Destroy(gameObject);
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Other bullets are the only other bodies; bullets pass each other.
        if (collision.rigidbody != null)
            return;
        ContactPoint2D contact = collision.contacts[0];
        // A thrown bomb bursts on its first hit; its fragments (thrown with a negative speed
        // factor) bounce like balls.
        if (type == BulletType.Bomb && speedFactor >= 0f) {
            GameController.Instance.PlayGameEffect(GameEffect.BombExplosion);
            GameController.Instance.CreateBullets(this, 8, 0);
            if (OnBulletCollided != null)
                OnBulletCollided(Vector2.zero, true);
            return;
        }
        bool lamp = collision.gameObject.GetComponent<LampController>() != null;
        if (!lamp) {
            GameController.Instance.PlayGameEffect(GameEffect.BulletBounceMetal);
            GameController.Instance.AddSparklesEffect(contact.point);
        }
        // A shuriken cuts through lamps; otherwise the bullet is reflected when moving into the
        // surface, losing a fifth of its speed across it, so a ball bouncing on an obstacle settles
        // and falls away instead of bouncing for ever.
        float dot = Vector2.Dot(_body.velocity, contact.normal);
        if ((!lamp || type != BulletType.Shuriken) && dot < 0f)
            _body.velocity -= 1.8f * dot * contact.normal;
        if (OnBulletCollided != null)
            OnBulletCollided(contact.normal, false);
    }
}
