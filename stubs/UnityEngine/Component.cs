// Stand-in for Unity's Component: something attached to a GameObject; lookups go to that object.
namespace UnityEngine {
    public class Component : Object {
        // Lifecycle state kept by Host: Awake sent, OnEnable sent (awaiting OnDisable), Start sent.
        internal bool _awoken, _enableSent, _started;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
    }
}
