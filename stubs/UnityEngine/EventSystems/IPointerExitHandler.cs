// Stand-in for Unity's IPointerExitHandler: the host's click calls it on the clicked object's components.
namespace UnityEngine.EventSystems {
    public interface IPointerExitHandler : IEventSystemHandler {
        void OnPointerExit(PointerEventData eventData);
    }
}
