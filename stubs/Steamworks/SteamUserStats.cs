// Stand-in for Steamworks.NET, written from this project's callers: a local signed-in Steam user.
using System.Collections.Generic;
using System.IO;

namespace Steamworks
{
    /// <summary>Achievements set are kept in memory; StoreStats writes them to achievements.txt, one name a line, read again at the next start.</summary>
    public static class SteamUserStats
    {
        static HashSet<string> achieved;
        static string loadedFrom;

        static string FilePath => Path.Combine(SteamAPI.Folder, "achievements.txt");

        static HashSet<string> Achieved
        {
            get
            {
                if (achieved != null && loadedFrom == FilePath) return achieved;
                loadedFrom = FilePath;
                achieved = File.Exists(loadedFrom) ? new HashSet<string>(File.ReadAllLines(loadedFrom)) : new HashSet<string>();
                return achieved;
            }
        }

        internal static void Reload() => achieved = null;

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = Achieved.Contains(pchName);
            return true;
        }

        public static bool SetAchievement(string pchName)
        {
            Achieved.Add(pchName);
            return true;
        }

        public static bool StoreStats()
        {
            Directory.CreateDirectory(SteamAPI.Folder);
            File.WriteAllLines(FilePath, Achieved);
            return true;
        }
    }
}
