using UnityEngine;
using ELBELIA;

/// <summary>
/// A broken lamp's shards: one at each point of the lamp's collider path, flying out and falling
/// while the effect fades, then the effect is destroyed.
/// </summary>
public class BreakeEffectController : MonoBehaviour
{
    [SerializeField]
    private GameObject _shardPrefab = null;

    public void StartFromCollider(PolygonCollider2D collider)
    {
        foreach (Vector2 point in collider.GetPath(0)) {
            GameObject shard = Instantiate(_shardPrefab, transform);
            shard.transform.localPosition = point;
            shard.GetComponent<Animator2D>().StartAnimation().MoveBy(point + Vector2.down * 2f, 0.5f, Easing.easeIn);
        }
        // The effect's Animator2D fades its children with it (animateChildren).
        GetComponent<Animator2D>().StartAnimation().FadeTo(0f, 0.5f).Destroy();
    }
}
