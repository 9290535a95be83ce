// Stand-in for Unity's BoxCollider2D: a unit box around the object's position (scaled with it).
namespace UnityEngine {
    public class BoxCollider2D : Collider2D {
        protected override Rect localRect => new Rect(-0.5f, -0.5f, 1f, 1f);
    }
}
