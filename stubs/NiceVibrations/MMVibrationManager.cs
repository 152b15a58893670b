// Stand-in for Nice Vibrations (MoreMountains.NiceVibrations): no device here, a haptic is written with Debug.Log.
using UnityEngine;

namespace MoreMountains.NiceVibrations
{
    public enum HapticTypes { Success, Failure }

    public static class MMVibrationManager
    {
        public static void Haptic(HapticTypes type)
        {
            Debug.Log("Haptic " + type);
        }
    }
}
