// Stand-in for Unity's Behaviour: the base of scripts; nothing here turns one off, so every one runs.
namespace UnityEngine {
    public class Behaviour : Component {
    }
}
