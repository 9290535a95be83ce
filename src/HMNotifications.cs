/*
 * Clears the app icon badge on Android by fetching the current Unity activity and passing it to a
 * static Java call, returning that call's result.
 */
using UnityEngine;

public class HMNotifications : MonoBehaviour
{
    static AndroidJavaClass notifications = new AndroidJavaClass("com.ralnolor.notifications.HMNotifications");

    public static bool ResetAppIconBadge()
    {
        AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");

        Debug.Log("ResetAppIconBadge activity: " + activity);

        return notifications.CallStatic<bool>("clearAppIconBadge", activity);
    }
}
