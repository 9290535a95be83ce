// Stand-in for the Taptic haptics plug-in: the device vibrates; an impact is printed and remembered (stand-in: lastImpact).
using UnityEngine;

public static class TapticManager {
    public static TapticImpact? lastImpact;

    public static bool IsSupport() {
        return true;
    }

    public static bool HasVibrator() {
        return true;
    }

    public static void Impact(TapticImpact impact) {
        lastImpact = impact;
        Debug.Log("Taptic: " + impact);
    }
}
