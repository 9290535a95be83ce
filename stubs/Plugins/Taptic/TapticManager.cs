// Stand-in for the Taptic haptics plug-in: the device vibrates; an impact is printed.
using UnityEngine;

public static class TapticManager {
    public static bool IsSupport() {
        return true;
    }

    public static bool HasVibrator() {
        return true;
    }

    public static void Impact(TapticImpact impact) {
        Debug.Log("Taptic: " + impact);
    }
}
