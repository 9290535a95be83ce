// Stand-in for Unity's AndroidJavaClass: a Java class by name, for its static fields and methods (see AndroidJavaObject).
using System;

namespace UnityEngine {
    public class AndroidJavaClass : AndroidJavaObject {
        public AndroidJavaClass(string className) : base(Find(className), null) {
        }

        static Type Find(string className) =>
            typeof(AndroidJavaClass).Assembly.GetType(className) ?? throw new Exception("java.lang.ClassNotFoundException: " + className);
    }
}
