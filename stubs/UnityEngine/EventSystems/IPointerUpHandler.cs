// Stand-in for Unity's IPointerUpHandler: the host's click calls it on the clicked object's components.
namespace UnityEngine.EventSystems {
    public interface IPointerUpHandler : IEventSystemHandler {
        void OnPointerUp(PointerEventData eventData);
    }
}
