// Stand-in for Unity UI's Graphic: the colour and raycast flag every UI graphic keeps; draws nothing.
namespace UnityEngine.UI {
    public abstract class Graphic : MonoBehaviour {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }
}
