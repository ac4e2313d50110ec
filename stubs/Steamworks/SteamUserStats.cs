// Stand-in for Steamworks.NET's SteamUserStats (Steam): keeps achievements in memory; no Steam.
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamUserStats
    {
        static readonly HashSet<string> achieved = new HashSet<string>();
        static readonly HashSet<string> stored = new HashSet<string>();

        static SteamUserStats()
        {
            global::Host.Resetting += () => { achieved.Clear(); stored.Clear(); };
        }

        // Host side, not Steam's: the achievements as the last StoreStats sent them.
        public static IReadOnlyCollection<string> Stored { get { return stored; } }

        /// <summary>
        /// This works even when SteamManager.Initialized is false; Steamworks.NET throws when Steam
        /// is not initialized, and its SetAchievement fails until the player's stats have been
        /// received.
        /// </summary>
        public static bool SetAchievement(string pchName)
        {
            if (string.IsNullOrEmpty(pchName)) return false;
            achieved.Add(pchName);
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = pchName != null && achieved.Contains(pchName);
            return !string.IsNullOrEmpty(pchName);
        }

        public static bool ClearAchievement(string pchName)
        {
            if (string.IsNullOrEmpty(pchName)) return false;
            achieved.Remove(pchName);
            return true;
        }

        public static bool ResetAllStats(bool bAchievementsToo)
        {
            if (bAchievementsToo) achieved.Clear();
            return true;
        }

        public static bool StoreStats()
        {
            if (!SteamManager.Initialized) return false;
            stored.Clear();
            stored.UnionWith(achieved);
            return true;
        }
    }
}
