// Stand-in for Unity UI's Image: keeps its sprite and fill amount.
namespace UnityEngine.UI {
    public class Image : Graphic {
        public Sprite sprite;

        private float _fillAmount = 1f;
        public float fillAmount { get => _fillAmount; set => _fillAmount = Mathf.Clamp01(value); }

        // The sprite's size in pixels, at a canvas of 100 reference pixels per unit.
        public void SetNativeSize() {
            if (sprite == null) return;
            ((RectTransform)transform).sizeDelta = sprite.rect.size * (100f / sprite.pixelsPerUnit);
        }
    }
}
