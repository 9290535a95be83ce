// Stand-in for Unity UI's Text: keeps its string; draws nothing.
namespace UnityEngine.UI {
    public class Text : Graphic {
        public string text = "";
    }
}
