// Stand-in for Unity's CircleCollider2D: its bounds are the circle's box (radius scaled by the larger scale).
namespace UnityEngine {
    public class CircleCollider2D : Collider2D {
        public float radius = 0.5f;

        protected override Rect localRect => new Rect(-radius, -radius, 2f * radius, 2f * radius);

        public override Bounds bounds {
            get {
                Vector3 s = transform.lossyScale;
                float d = 2f * radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
                return new Bounds(transform.position, new Vector3(d, d, 0f));
            }
        }
    }
}
