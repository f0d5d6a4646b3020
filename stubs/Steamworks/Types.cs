// Stand-in for Steamworks.NET, written from this project's callers: a local signed-in Steam user.

namespace Steamworks
{
    public struct AppId_t
    {
        public uint m_AppId;

        public AppId_t(uint value) { m_AppId = value; }

        public static explicit operator AppId_t(uint value) => new AppId_t(value);
    }

    public struct PublishedFileId_t
    {
        public ulong m_PublishedFileId;

        public PublishedFileId_t(ulong value) { m_PublishedFileId = value; }

        public static explicit operator PublishedFileId_t(ulong value) => new PublishedFileId_t(value);

        public override string ToString() => m_PublishedFileId.ToString();
    }

    public struct SteamAPICall_t
    {
        public ulong m_SteamAPICall;

        public SteamAPICall_t(ulong value) { m_SteamAPICall = value; }
    }

    public struct UGCUpdateHandle_t
    {
        public ulong m_UGCUpdateHandle;

        public UGCUpdateHandle_t(ulong value) { m_UGCUpdateHandle = value; }
    }

    public struct CreateItemResult_t
    {
        public EResult m_eResult;
        public PublishedFileId_t m_nPublishedFileId;
    }

    public struct SubmitItemUpdateResult_t
    {
        public EResult m_eResult;
        public PublishedFileId_t m_nPublishedFileId;
    }

    public enum EResult
    {
        k_EResultOK = 1,
        k_EResultFileNotFound = 9,
    }

    /// <summary>
    /// Only three of the item-state flags that Steamworks.NET defines are here, so states such as
    /// needing an update or downloading can never be reported.
    /// </summary>
    [System.Flags]
    public enum EItemState
    {
        k_EItemStateNone = 0,
        k_EItemStateSubscribed = 1,
        k_EItemStateInstalled = 4,
    }

    public enum EWorkshopFileType
    {
        k_EWorkshopFileTypeCommunity = 0,
    }

    public enum ERemoteStoragePublishedFileVisibility
    {
        k_ERemoteStoragePublishedFileVisibilityPublic = 0,
    }
}
