// Stand-in for the Android side of the HMDeviceInfo plug-in (Java class com.ralnolor.deviceinfo.HMDeviceInfo).
namespace com.ralnolor.deviceinfo {
    internal static class HMDeviceInfo {
        // Android's density: pixels per density-independent pixel (160 dpi is 1).
        public static float screenScaleFactor() => UnityEngine.Screen.dpi / 160f;
    }
}
