// Stand-in for Unity's Camera: orthographic, looking down +z; size 8 shows 16 units high, centred on
// the camera's position. Points convert over Screen.width and Screen.height.
namespace UnityEngine {
    public class Camera : Component {
        public float orthographicSize = 8f;

        // The first active camera.
        public static Camera main => FindObjectOfType<Camera>();

        public float aspect => (float)Screen.width / Screen.height;

        public Vector3 WorldToViewportPoint(Vector3 position) {
            Vector3 p = position - transform.position;
            return new Vector3(p.x / (2f * orthographicSize * aspect) + 0.5f, p.y / (2f * orthographicSize) + 0.5f, p.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) {
            Vector3 c = transform.position;
            return new Vector3(c.x + (position.x / Screen.width - 0.5f) * 2f * orthographicSize * aspect,
                c.y + (position.y / Screen.height - 0.5f) * 2f * orthographicSize, c.z + position.z);
        }
    }
}
