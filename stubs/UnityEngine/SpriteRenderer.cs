// Stand-in for Unity's SpriteRenderer: keeps the sprite and colour it is given; draws nothing.
namespace UnityEngine {
    public class SpriteRenderer : Component {
        public Sprite sprite;
        public Color color = Color.white;
    }
}
