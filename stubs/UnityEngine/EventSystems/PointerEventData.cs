// Stand-in for Unity's PointerEventData: where the pointer is and where it went down.
namespace UnityEngine.EventSystems {
    public class PointerEventData {
        public Vector2 position;
        public Vector2 pressPosition;

        public PointerEventData(EventSystem eventSystem) { }
    }
}
