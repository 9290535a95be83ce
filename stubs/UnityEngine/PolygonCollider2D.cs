// Stand-in for Unity's PolygonCollider2D: holds its paths; its bounds are the box of their points.
using System.Collections.Generic;

namespace UnityEngine {
    public class PolygonCollider2D : Collider2D {
        private List<Vector2[]> _paths = new List<Vector2[]>();

        public int pathCount {
            get => _paths.Count;
            set {
                while (_paths.Count < value) _paths.Add(new Vector2[0]);
                if (_paths.Count > value) _paths.RemoveRange(value, _paths.Count - value);
            }
        }

        public Vector2[] points {
            get => pathCount > 0 ? GetPath(0) : new Vector2[0];
            set { pathCount = 1; SetPath(0, value); }
        }

        public Vector2[] GetPath(int index) => (Vector2[])_paths[index].Clone();

        public void SetPath(int index, Vector2[] points) {
            if (index >= pathCount) pathCount = index + 1;
            _paths[index] = (Vector2[])points.Clone();
        }

        protected override Rect localRect {
            get {
                float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
                foreach (Vector2[] path in _paths) {
                    foreach (Vector2 p in path) {
                        x0 = Mathf.Min(x0, p.x); y0 = Mathf.Min(y0, p.y);
                        x1 = Mathf.Max(x1, p.x); y1 = Mathf.Max(y1, p.y);
                    }
                }
                return x0 > x1 ? new Rect() : new Rect(x0, y0, x1 - x0, y1 - y0);
            }
        }
    }
}
