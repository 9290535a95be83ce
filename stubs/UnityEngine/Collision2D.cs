// Stand-in for Unity's Collision2D: what OnCollisionEnter2D receives about the other collider.
namespace UnityEngine {
    public class Collision2D {
        public Collider2D collider { get; internal set; }
        public Rigidbody2D rigidbody => collider.attachedRigidbody;
        public GameObject gameObject => collider.gameObject;
        public ContactPoint2D[] contacts { get; internal set; }
    }
}
