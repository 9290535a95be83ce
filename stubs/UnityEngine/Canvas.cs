// Stand-in for Unity UI's Canvas: the root of a UI hierarchy; draws nothing.
namespace UnityEngine {
    public class Canvas : Component {
    }
}
