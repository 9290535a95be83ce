// Stand-in for Unity's RectTransform: a Transform with a size; anchoredPosition is the local x, y.
namespace UnityEngine {
    public sealed class RectTransform : Transform {
        public Vector2 sizeDelta;

        public Vector2 anchoredPosition {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        internal override void CopyLocal(Transform t) {
            base.CopyLocal(t);
            if (t is RectTransform r) sizeDelta = r.sizeDelta;
        }
    }
}
