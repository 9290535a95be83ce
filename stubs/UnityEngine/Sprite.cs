// Stand-in for Unity's Sprite: a rectangle of a texture; nothing is drawn.
namespace UnityEngine {
    public class Sprite : Object {
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; }

        // Nothing is drawn, so the texture and pivot are not kept.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { rect = rect, pixelsPerUnit = pixelsPerUnit };
    }
}
