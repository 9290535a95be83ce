// Stand-in for Unity's EventSystem: the one that PointerEventData is made for; routes nothing itself.
namespace UnityEngine.EventSystems {
    public class EventSystem : MonoBehaviour {
        public static EventSystem current { get; }
    }
}
