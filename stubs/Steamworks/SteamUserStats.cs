// Stand-in for the Steam client API (Steamworks): achievements are kept in memory for the running process.
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamUserStats
    {
        static readonly HashSet<string> s_achieved = new HashSet<string>();

        public static bool GetAchievement(string name, out bool achieved)
        {
            achieved = s_achieved.Contains(name);
            return true;
        }

        public static bool SetAchievement(string name)
        {
            s_achieved.Add(name);
            return true;
        }
    }
}
