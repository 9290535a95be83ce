// Stand-in for Unity UI's Selectable: whether the control takes input.
namespace UnityEngine.UI {
    public class Selectable : MonoBehaviour {
        public bool interactable = true;
    }
}
