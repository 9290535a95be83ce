// Stand-in for the Android side of Unity's player (Java class com.unity3d.player.UnityPlayer).
namespace com.unity3d.player {
    internal static class UnityPlayer {
        public static readonly UnityPlayerActivity currentActivity = new UnityPlayerActivity();
    }
}
