using UnityEngine;


public class HMDeviceInfo : MonoBehaviour
{
    /// <summary>
    /// Created when the class is first used, which requires the Android Java bridge.
    /// </summary>
    static AndroidJavaClass deviceInfo = new AndroidJavaClass("com.ralnolor.deviceinfo.HMDeviceInfo");

    /// <summary>
    /// The initial 1 is always replaced by the native value.
    /// </summary>
    public static float screenScaleFactor
    {
        get
        {
            float scaleFactor = 1f;

            scaleFactor = deviceInfo.CallStatic<float>("screenScaleFactor");

            return scaleFactor;
        }
    }

    /// <summary>
    /// Has no effect on this platform.
    /// </summary>
    public static void OpenAppSettings()
    {
    }

}
