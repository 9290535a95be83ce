// Stand-in for the Android activity of Unity's player (Java class com.unity3d.player.UnityPlayerActivity).
namespace com.unity3d.player {
    internal class UnityPlayerActivity {
    }
}
