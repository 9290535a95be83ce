// Stand-in for the Android side of the HMNotifications plug-in (Java class com.ralnolor.notifications.HMNotifications).
namespace com.ralnolor.notifications {
    internal static class HMNotifications {
        // The number the launcher shows on the app icon.
        public static int badgeCount;

        public static bool clearAppIconBadge(com.unity3d.player.UnityPlayerActivity activity) {
            badgeCount = 0;
            return true;
        }
    }
}
