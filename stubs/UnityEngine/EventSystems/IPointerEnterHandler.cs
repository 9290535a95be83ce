// Stand-in for Unity's IPointerEnterHandler: the host's click calls it on the clicked object's components.
namespace UnityEngine.EventSystems {
    public interface IPointerEnterHandler : IEventSystemHandler {
        void OnPointerEnter(PointerEventData eventData);
    }
}
