// Stand-in for Steamworks.NET, written from this project's callers: a local signed-in Steam user.
using System;

namespace Steamworks
{
    public static class SteamFriends
    {
        /// <summary>The name of the user signed in to this machine.</summary>
        public static string GetPersonaName() => Environment.UserName;
    }
}
