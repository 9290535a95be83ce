// Stand-in for Unity's IPointerClickHandler: the host's click calls it on the clicked object's components.
namespace UnityEngine.EventSystems {
    public interface IPointerClickHandler : IEventSystemHandler {
        void OnPointerClick(PointerEventData eventData);
    }
}
