// Stand-in for Steamworks.NET, written from this project's callers: a local signed-in Steam user.
using System.IO;
using UnityEngine;

namespace Steamworks
{
    public static class SteamAPI
    {
        /// <summary>What the client keeps for the user.</summary>
        internal static string Folder => Path.Combine(Application.persistentDataPath, "steam");

        /// <summary>Starts the client anew, as at a restart of the game: what was stored is read again from its files, and pending call results and update handles are dropped.</summary>
        public static bool Init()
        {
            SteamUserStats.Reload();
            SteamUGC.Reset();
            CallResults.Reset();
            return true;
        }
    }
}
