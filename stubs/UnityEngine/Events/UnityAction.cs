// Stand-in for Unity's UnityAction: a listener with no arguments.
namespace UnityEngine.Events {
    public delegate void UnityAction();
}
