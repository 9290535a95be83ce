// Stand-in for Unity's Collider2D: its world bounds (position and lossyScale, no rotation) are its shape.
namespace UnityEngine {
    public abstract class Collider2D : Component {
        public bool isTrigger;

        public Rigidbody2D attachedRigidbody => gameObject.GetComponentInParent<Rigidbody2D>();

        // The shape's box in local space, before scale.
        protected abstract Rect localRect { get; }

        public virtual Bounds bounds {
            get {
                Rect r = localRect;
                Vector3 s = transform.lossyScale;
                Vector2 c = Vector2.Scale(r.center, s);
                return new Bounds(transform.position + (Vector3)c,
                    new Vector3(r.width * Mathf.Abs(s.x), r.height * Mathf.Abs(s.y), 0f));
            }
        }
    }
}
