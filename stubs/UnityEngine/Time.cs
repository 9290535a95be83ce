// Stand-in for Unity's Time: the step and the running time that Host.Frame sets.
namespace UnityEngine {
    public static class Time {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }
}
