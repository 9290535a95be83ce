// Stand-in for Unity's IPointerExitHandler: ButtonExt implements it; the host's click sends pointer down and up only, never this.
namespace UnityEngine.EventSystems {
    public interface IPointerExitHandler : IEventSystemHandler {
        void OnPointerExit(PointerEventData eventData);
    }
}
