// Stand-in for Unity's inspector attributes: SerializeField marks a private field that Instantiate copies;
// Header and HideInInspector only label fields.
using System;

namespace UnityEngine {
    public sealed class SerializeField : Attribute {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute {
        public HeaderAttribute(string header) { }
    }

    public sealed class HideInInspector : Attribute {
    }
}
