// Stand-in for Unity's RuntimePlatform: the platforms the scripts name, with Unity's values.
namespace UnityEngine {
    public enum RuntimePlatform {
        OSXEditor = 0,
        OSXPlayer = 1,
        IPhonePlayer = 8,
        Android = 11
    }
}
