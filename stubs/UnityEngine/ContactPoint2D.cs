// Stand-in for Unity's ContactPoint2D: where two colliders touch and the normal toward the receiver.
namespace UnityEngine {
    public struct ContactPoint2D {
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
    }
}
