// Stand-in for Unity's IPointerEnterHandler: ButtonExt implements it; the host's click sends pointer down and up only, never this.
namespace UnityEngine.EventSystems {
    public interface IPointerEnterHandler : IEventSystemHandler {
        void OnPointerEnter(PointerEventData eventData);
    }
}
