// Stand-in for Unity's BoxCollider2D: a box of `size` around the offset.
namespace UnityEngine {
    public class BoxCollider2D : Collider2D {
        public Vector2 size = Vector2.one;

        protected override Rect localRect => new Rect(-size.x / 2f, -size.y / 2f, size.x, size.y);
    }
}
