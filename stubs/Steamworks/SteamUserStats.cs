// Stand-in for Steamworks.NET's Steamworks.SteamUserStats (achievements kept in memory; no Steam client, no network).
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
    public static class SteamUserStats
    {
        private static readonly HashSet<string> achieved = new HashSet<string>();

        static SteamUserStats()
        {
            Player.Resetting += () => achieved.Clear();
        }

        /// <summary>Unlocks locally; false when Steam (SteamManager) is not initialized.</summary>
        public static bool SetAchievement(string name)
        {
            if (!SteamManager.Initialized || string.IsNullOrEmpty(name)) return false;
            achieved.Add(name);
            return true;
        }

        public static bool ClearAchievement(string name)
        {
            if (!SteamManager.Initialized || string.IsNullOrEmpty(name)) return false;
            achieved.Remove(name);
            return true;
        }

        public static bool GetAchievement(string name, out bool achievedFlag)
        {
            achievedFlag = SteamManager.Initialized && name != null && achieved.Contains(name);
            return SteamManager.Initialized;
        }

        /// <summary>Nothing to send in the stand-in; true while Steam is initialized.</summary>
        public static bool StoreStats() => SteamManager.Initialized;
    }
}
