using UnityEngine;

/// <summary>
/// A bonus in a level, met by a bullet passing through its trigger: a gem is collected, a battery
/// breaks the lamps of its colour, an X2/X3/X4 marker multiplies the bullet.
/// </summary>
public class BonusController : MonoBehaviour
{
    public BonusType _type;
    public Color color;
    [HideInInspector]
    public string gemId;
    [HideInInspector]
    public int index;

    private void OnTriggerEnter2D(Collider2D other)
    {
        BulletController bullet = other.GetComponent<BulletController>();
        switch (_type) {
            case BonusType.Diamond:
                DataManager.Instance.IncreaseGemsCountBy(1);
                DataManager.Instance.SetGemCollected(gemId);
                GameController.Instance.PlayGameEffect(GameEffect.PickupGem);
                GameController.Instance.GenerateGem(transform.position);
                Destroy(gameObject);
                break;
            case BonusType.Battery:
                foreach (LampController lamp in FindObjectsOfType<LampController>()) {
                    if (lamp.GetComponent<SpriteRenderer>().color == color)
                        lamp.Break();
                }
                Destroy(gameObject);
                break;
            default:
                // X2, X3 and X4 are 2, 3 and 4 in BonusType.
                if (!bullet.bonuses.Contains(this)) {
                    bullet.bonuses.Add(this);
                    GameController.Instance.CreateBullets(bullet, (int)_type, 30);
                }
                break;
        }
    }
}
