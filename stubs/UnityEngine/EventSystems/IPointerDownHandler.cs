// Stand-in for Unity's IPointerDownHandler: the host's click calls it on the clicked object's components.
namespace UnityEngine.EventSystems {
    public interface IPointerDownHandler : IEventSystemHandler {
        void OnPointerDown(PointerEventData eventData);
    }
}
