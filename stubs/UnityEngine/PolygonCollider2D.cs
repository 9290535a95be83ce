// Stand-in for Unity's PolygonCollider2D: holds one path (set through points); its bounds are the box of its points.
namespace UnityEngine {
    public class PolygonCollider2D : Collider2D {
        private Vector2[] _points;

        public int pathCount => _points == null ? 0 : 1;

        public Vector2[] points { set => _points = (Vector2[])value.Clone(); }

        public Vector2[] GetPath(int index) => (Vector2[])_points.Clone();

        protected override Rect localRect {
            get {
                float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
                foreach (Vector2 p in _points ?? new Vector2[0]) {
                    x0 = Mathf.Min(x0, p.x); y0 = Mathf.Min(y0, p.y);
                    x1 = Mathf.Max(x1, p.x); y1 = Mathf.Max(y1, p.y);
                }
                return x0 > x1 ? new Rect() : new Rect(x0, y0, x1 - x0, y1 - y0);
            }
        }
    }
}
