// Stand-in for Unity's PointerEventData: what the pointer handlers receive; the scripts read nothing of it.
namespace UnityEngine.EventSystems {
    public class PointerEventData {
        public PointerEventData(EventSystem eventSystem) { }
    }
}
