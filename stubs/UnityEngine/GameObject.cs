// Stand-in for Unity's GameObject: a named list of components with a Transform, active or not.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public sealed class GameObject : Object {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;

        public Transform transform { get; internal set; }

        public GameObject(string name, params Type[] components) {
            this.name = name;
            transform = (Transform)Attach(new Transform());
            Host.objects.Add(this);
            foreach (Type type in components) AddComponent(type);
        }

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy =>
            _activeSelf && (transform._parent == null || transform._parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) {
            if (value == _activeSelf) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            Host.ActivationChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        // A RectTransform replaces the plain Transform, keeping its place, children and local values.
        public Component AddComponent(Type type) {
            Component c = (Component)Activator.CreateInstance(type, true);
            if (c is RectTransform rt) {
                if (transform is RectTransform) return transform;
                rt.Replace(transform);
                _components[_components.IndexOf(transform)] = rt;
                rt.gameObject = this;
                transform = rt;
                return rt;
            }
            Attach(c);
            if (activeInHierarchy) Host.Awaken(c);
            return c;
        }

        Component Attach(Component c) {
            c.gameObject = this;
            _components.Add(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type) {
            foreach (Component c in _components) {
                if (type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public T[] GetComponents<T>() {
            List<T> found = new List<T>();
            foreach (Component c in _components) {
                if (c is T t) found.Add(t);
            }
            return found.ToArray();
        }

        // Depth first from this object; without includeInactive only active objects are searched.
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
            List<T> found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> found) {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go._components) {
                if (c is T t) found.Add(t);
            }
            foreach (Transform child in go.transform._children) Collect(child.gameObject, includeInactive, found);
        }

        public T GetComponentInParent<T>() {
            for (Transform t = transform; t != null; t = t._parent) {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        // Calls the method on every script of the object, disabled ones included, as Unity does.
        public void SendMessage(string methodName, object value = null) {
            // A message that no component of the object takes is dropped silently here, whereas
            // Unity's default SendMessageOptions.RequireReceiver logs an error for it.
            foreach (Component c in _components.ToArray()) Host.Send(c, methodName, value);
        }

        // The first active object of that name.
        public static GameObject Find(string name) => Host.objects.Find(go => go.name == name && go.activeInHierarchy);
    }
}
