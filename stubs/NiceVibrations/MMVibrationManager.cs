// Stand-in for MoreMountains.NiceVibrations' MMVibrationManager and HapticTypes (device replaced; see README): haptics are recorded.
using System.Collections.Generic;
using UnityEngine;

namespace MoreMountains.NiceVibrations
{
    public enum HapticTypes { Selection, Success, Warning, Failure, LightImpact, MediumImpact, HeavyImpact }

    public static class MMVibrationManager
    {
        public static readonly List<HapticTypes> Haptics = new List<HapticTypes>();
        static MMVibrationManager() { EngineLoop.ResetHooks += () => Haptics.Clear(); }
        public static void Haptic(HapticTypes type) => Haptics.Add(type);
    }
}
