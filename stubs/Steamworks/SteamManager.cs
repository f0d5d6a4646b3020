// Stand-in for Steamworks.NET, written from this project's callers: a local signed-in Steam user.

/// <summary>The Steam client is always running and signed in.</summary>
public static class SteamManager
{
    public static bool Initialized => true;
}
