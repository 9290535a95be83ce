// Stand-in for Unity's AndroidJavaObject: the bridge to a Java object. Here the Java side is a small
// stand-in class of this assembly named like the Java class (Android/), reached by reflection; results
// that are objects come back wrapped, wrapped arguments go in unwrapped, as over JNI.
using System;
using System.Reflection;

namespace UnityEngine {
    public class AndroidJavaObject {
        internal readonly Type _class;
        internal readonly object _instance;

        internal AndroidJavaObject(Type javaClass, object instance) {
            _class = javaClass;
            _instance = instance;
        }

        public T CallStatic<T>(string methodName, params object[] args) {
            for (int i = 0; i < args.Length; i++) {
                if (args[i] is AndroidJavaObject o) args[i] = o._instance;
            }
            MethodInfo m = _class.GetMethod(methodName, BindingFlags.Static | BindingFlags.Public);
            return (T)Wrap(m.Invoke(null, args));
        }

        public T GetStatic<T>(string fieldName) =>
            (T)Wrap(_class.GetField(fieldName, BindingFlags.Static | BindingFlags.Public).GetValue(null));

        static object Wrap(object value) =>
            value == null || value is string || value.GetType().IsPrimitive ? value : new AndroidJavaObject(value.GetType(), value);
    }
}
