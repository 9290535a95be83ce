// Stand-in for Unity's Rigidbody2D: a body that Physics2D.Simulate moves by its velocity and gravity.
namespace UnityEngine {
    public class Rigidbody2D : Component {
        public Vector2 velocity;
        public float gravityScale = 1f;
        public bool simulated = true;
    }
}
