// Stand-in for Unity's Object: name, Instantiate (clones a hierarchy), deferred Destroy, finds, and the
// overloaded == and bool that make a destroyed object equal null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
    public class Object {
        internal bool _destroyed;
        string _name = "";

        public virtual string name { get => _name; set => _name = value; }

        public static implicit operator bool(Object o) => (object)o != null && !o._destroyed;

        public static bool operator ==(Object a, Object b) {
            bool aNull = !a, bNull = !b;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void Destroy(Object obj) {
            if (obj) Host.destroyQueue.Add(obj);
        }

        // There is one scene, never unloaded: nothing to keep.
        public static void DontDestroyOnLoad(Object target) {
        }

        public static Object FindObjectOfType(Type type) {
            foreach (Object o in Find(type)) return o;
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static T[] FindObjectsOfType<T>() where T : Object {
            List<T> found = new List<T>();
            foreach (Object o in Find(typeof(T))) found.Add((T)o);
            return found.ToArray();
        }

        // Active objects, or components on active objects, in creation order.
        static IEnumerable<Object> Find(Type type) {
            foreach (GameObject go in Host.objects.ToArray()) {
                if (go._destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go._components.ToArray()) {
                    if (type.IsInstanceOfType(c)) yield return c;
                }
            }
        }

        // The clone keeps the original's local position, rotation and scale under the new parent.
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)Clone(original, parent, t => { t.position = position; t.rotation = rotation; });

        static GameObject Root(Object original) => original as GameObject ?? ((Component)original).gameObject;

        // Builds the copy inactive, places it, then activates it (Awake/OnEnable) when its parent is active.
        static Object Clone(Object original, Transform parent, Action<Transform> place) {
            // A null original ends in a NullReferenceException here, while Unity's Instantiate
            // throws an ArgumentException naming the null object.
            GameObject src = Root(original);
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyObjects(src, map, null);
            copy.name = src.name + "(Clone)";
            copy.transform.SetParent(parent, false);
            place?.Invoke(copy.transform);
            foreach (KeyValuePair<Object, Object> pair in map) {
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, c.GetType(), map);
            }
            copy._activeSelf = src._activeSelf;
            if (copy.activeInHierarchy) Host.Activate(copy);
            return map[original];
        }

        // The copy is built inactive (no messages); the caller sets the root's activeSelf last.
        static GameObject CopyObjects(GameObject src, Dictionary<Object, Object> map, Transform parent) {
            GameObject go = new GameObject(src.name);
            go._activeSelf = false;
            go.transform.SetParent(parent, false);
            map[src] = go;
            foreach (Component c in src._components) {
                Component copy;
                if (c is Transform t) {
                    Transform tc = t is RectTransform ? go.AddComponent<RectTransform>() : go.transform;
                    tc.CopyLocal(t);
                    copy = tc;
                } else {
                    copy = go.AddComponent(c.GetType());
                }
                map[c] = copy;
            }
            foreach (Transform child in src.transform._children) CopyObjects(child.gameObject, map, go.transform);
            if (parent != null) go._activeSelf = src._activeSelf;
            return go;
        }

        // Unity serializes a script's public or [SerializeField] fields; an engine component keeps all its state.
        static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map) {
            for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType) {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    if (!engine && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || !Serializable(f.FieldType))) continue;
                    f.SetValue(dst, Copy(f.GetValue(src), map));
                }
            }
        }

        static bool Serializable(Type t) {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // A jagged array or a list of lists passes this check, since each level is tested
            // alone (int[][] gives int[], then int), but Unity serializes neither.
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
            if (t.IsValueType && t.Assembly == typeof(Object).Assembly) return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !SystemType(t);
        }

        static bool SystemType(Type t) => t.Namespace == "System" || (t.Namespace ?? "").StartsWith("System.");

        // Objects inside the copied hierarchy map to their clones; arrays, lists, [Serializable] classes
        // and UnityEvents are copied; delegates bound to copied components are bound to the clones.
        static object Copy(object value, Dictionary<Object, Object> map) {
            if (value == null || value is string || value.GetType().IsValueType) return value;
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            // This path also copies a UnityEvent's runtime listeners, because its engine fields
            // are all copied, and rebinds those whose target was cloned; Unity's Instantiate keeps
            // only the persistent listeners set in the Inspector and drops those added with
            // AddListener.
            if (value is Delegate d) {
                Delegate result = null;
                foreach (Delegate part in d.GetInvocationList()) {
                    Delegate bound = part.Target is Object target && map.TryGetValue(target, out Object clone)
                        ? Delegate.CreateDelegate(part.GetType(), clone, part.Method) : part;
                    result = Delegate.Combine(result, bound);
                }
                return result;
            }
            Type type = value.GetType();
            if (value is Array array) {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Copy(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list) copy.Add(Copy(item, map));
                return copy;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !SystemType(type)) {
                object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                    ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
                CopyFields(value, copy, type, map);
                return copy;
            }
            return value;
        }
    }
}
