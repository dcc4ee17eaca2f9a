// Stand-in for MoreMountains NiceVibrations: each haptic is logged instead of played.
using UnityEngine;

namespace MoreMountains.NiceVibrations
{
    public enum HapticTypes { LightImpact }

    public static class MMVibrationManager
    {
        public static void iOSInitializeHaptics() => Debug.Log("[NiceVibrations] iOSInitializeHaptics");
        public static void Haptic(HapticTypes type, bool defaultToRegularVibrate = false)
            => Debug.Log("[NiceVibrations] Haptic " + type + (defaultToRegularVibrate ? " (regular vibrate fallback)" : ""));
    }
}
