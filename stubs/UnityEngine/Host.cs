// Stand-in for the Unity player loop, driven by the host: Frame runs one frame (Starts, Updates, due
// Invokes, the physics step, LateUpdates, Destroys); the touch and key calls feed Input for the next frame.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    public static class Host {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<(MonoBehaviour target, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly Dictionary<(Type, string, Type), MethodInfo> _methods = new Dictionary<(Type, string, Type), MethodInfo>();
        static Transform _prefabRoot;

        // An inactive root: prefabs kept under it never run; their clones under an active parent do.
        public static Transform prefabRoot {
            get {
                if (_prefabRoot == null) {
                    GameObject go = new GameObject("Prefabs");
                    go.SetActive(false);
                    _prefabRoot = go.transform;
                }
                return _prefabRoot;
            }
        }

        public static void Frame(float deltaTime) {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            List<Component> all = new List<Component>();
            foreach (GameObject go in objects.ToArray()) all.AddRange(go._components);
            foreach (Component c in all) {
                if (!c._started && Runs(c)) Start(c);
            }
            foreach (Component c in all) {
                if (!Runs(c)) continue;
                if (!c._started) Start(c);
                Send(c, "Update");
            }
            foreach ((MonoBehaviour target, string method, float time) invoke in invokes.ToArray()) {
                if (invoke.time > Time.time) continue;
                invokes.Remove(invoke);
                if (invoke.target) Send(invoke.target, invoke.method);
            }
            // Unity runs the physics step, with its trigger and collision messages, before Update
            // at a fixed timestep, so it can run several times or not at all in a frame; here it
            // runs once per Frame, after Update and the Invokes, with the frame's deltaTime.
            Physics2D.Simulate(deltaTime);
            foreach (Component c in all) {
                if (c._started && Runs(c)) Send(c, "LateUpdate");
            }
            while (destroyQueue.Count > 0) {
                Object o = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(o);
            }
            Input.EndFrame();
        }

        public static void TouchDown(Vector2 screenPos) {
            Input.mousePosition = screenPos;
            Input._buttonDown = Input._button = true;
        }

        public static void TouchMove(Vector2 screenPos) {
            Input.mousePosition = screenPos;
        }

        public static void TouchUp() {
            Input._buttonUp = true;
            Input._button = false;
        }

        public static void KeyDown(KeyCode key) {
            Input._keysDown.Add(key);
        }

        // OnApplicationQuit to every running script, then destroys every object, as quitting the player does.
        public static void Quit() {
            foreach (GameObject go in objects.ToArray()) {
                foreach (Component c in go._components.ToArray()) {
                    if (Runs(c)) Send(c, "OnApplicationQuit");
                }
            }
            foreach (GameObject go in objects.ToArray()) {
                if (go.transform._parent == null) DestroyNow(go);
            }
            destroyQueue.Clear();
            invokes.Clear();
        }

        // Points Application.persistentDataPath elsewhere and reloads PlayerPrefs from there.
        public static void SetDataPath(string path) {
            Application._persistentDataPath = path;
            PlayerPrefs.Load();
        }

        static bool Runs(Component c) => !c._destroyed && c.gameObject.activeInHierarchy;

        static void Start(Component c) {
            c._started = true;
            Send(c, "Start");
        }

        // Awake once, then OnEnable; Start follows in the next Frame.
        internal static void Awaken(Component c) {
            if (!c._awoken) {
                c._awoken = true;
                Send(c, "Awake");
            }
            if (Runs(c)) Enable(c);
        }

        internal static void Enable(Component c) {
            if (c._enableSent) return;
            c._enableSent = true;
            Send(c, "OnEnable");
        }

        internal static void Disable(Component c) {
            if (!c._enableSent) return;
            c._enableSent = false;
            Send(c, "OnDisable");
        }

        internal static void ActivationChanged(GameObject go, bool wasActive) {
            bool active = go.activeInHierarchy;
            if (active && !wasActive) Activate(go);
            if (!active && wasActive) Deactivate(go);
        }

        internal static void Activate(GameObject go) {
            foreach (Component c in go._components.ToArray()) {
                if (go.activeInHierarchy) Awaken(c);
            }
            foreach (Transform child in go.transform._children.ToArray()) {
                if (child.gameObject.activeInHierarchy) Activate(child.gameObject);
            }
        }

        static void Deactivate(GameObject go) {
            foreach (Component c in go._components.ToArray()) Disable(c);
            foreach (Transform child in go.transform._children.ToArray()) Deactivate(child.gameObject);
        }

        // OnDisable, then OnDestroy to everything that was awake; children go with their object.
        static void DestroyNow(Object o) {
            if (!o) return;
            if (o is GameObject go) {
                Deactivate(go);
                SendDestroy(go);
                if (go.transform._parent != null) go.transform._parent._children.Remove(go.transform);
                MarkDestroyed(go);
                objects.RemoveAll(g => g._destroyed);
            } else if (o is Component c) {
                // Unity also refuses to destroy a Transform but logs an error saying so; here the
                // request is dropped without a word.
                if (c is Transform) return;
                Disable(c);
                if (c._awoken) Send(c, "OnDestroy");
                c.gameObject._components.Remove(c);
                c._destroyed = true;
            } else {
                o._destroyed = true;
            }
        }

        static void SendDestroy(GameObject go) {
            foreach (Component c in go._components.ToArray()) {
                if (c._awoken) Send(c, "OnDestroy");
            }
            foreach (Transform child in go.transform._children.ToArray()) SendDestroy(child.gameObject);
        }

        static void MarkDestroyed(GameObject go) {
            go._destroyed = true;
            foreach (Component c in go._components) c._destroyed = true;
            foreach (Transform child in go.transform._children) MarkDestroyed(child.gameObject);
        }

        // Calls the method named so on the component (private ones and those of base classes too): one
        // taking no argument, or, when an argument is given, one taking it. As in Unity, an exception
        // is logged (to stderr) and the frame goes on.
        internal static void Send(Component c, string name, object arg = null) {
            MethodInfo m = Method(c.GetType(), name, arg?.GetType());
            if (m == null) return;
            try {
                m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg });
            } catch (TargetInvocationException e) {
                Console.Error.WriteLine(e.InnerException);
            }
        }

        static MethodInfo Method(Type type, string name, Type argType) {
            if (_methods.TryGetValue((type, name, argType), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType) {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (m.Name != name) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0 || (ps.Length == 1 && argType != null && ps[0].ParameterType.IsAssignableFrom(argType))) {
                        found = m;
                        break;
                    }
                }
            }
            _methods[(type, name, argType)] = found;
            return found;
        }
    }
}
