// Stand-in for Unity's RectTransform: a Transform with a size and pivot; anchoredPosition is the local x, y.
namespace UnityEngine {
    public sealed class RectTransform : Transform {
        public Vector2 sizeDelta;
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);

        internal override void CopyLocal(Transform t) {
            base.CopyLocal(t);
            if (t is RectTransform r) {
                sizeDelta = r.sizeDelta;
                pivot = r.pivot;
            }
        }
    }
}
