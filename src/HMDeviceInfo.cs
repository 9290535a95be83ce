/*
 * Reads the screen scale factor from a static Android Java class via JNI; OpenAppSettings does
 * nothing.
 */
using UnityEngine;


public class HMDeviceInfo : MonoBehaviour
{
    static AndroidJavaClass deviceInfo = new AndroidJavaClass("com.ralnolor.deviceinfo.HMDeviceInfo");

    public static float screenScaleFactor
    {
        get
        {
            return deviceInfo.CallStatic<float>("screenScaleFactor");
        }
    }

    public static void OpenAppSettings()
    {
    }

}
