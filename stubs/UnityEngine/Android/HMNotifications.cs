// Stand-in for the Android side of the HMNotifications plug-in (Java class com.ralnolor.notifications.HMNotifications).
namespace com.ralnolor.notifications {
    internal static class HMNotifications {
        // The launcher's badge is cleared.
        public static bool clearAppIconBadge(com.unity3d.player.UnityPlayerActivity activity) => true;
    }
}
