// Stand-in for Steamworks.NET, written from this project's callers: a local signed-in Steam user.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Steamworks
{
    /// <summary>Items created are listed in items.txt; submitting an item copies its content folder to workshop/&lt;id&gt;, and the user is subscribed to the items found there, all installed.</summary>
    public static class SteamUGC
    {
        class ItemUpdate
        {
            public PublishedFileId_t item;
            public string content;
        }

        static readonly Dictionary<ulong, ItemUpdate> updates = new Dictionary<ulong, ItemUpdate>();
        static ulong lastHandle;

        static string ItemsFile => Path.Combine(SteamAPI.Folder, "items.txt");
        static string WorkshopFolder => Path.Combine(SteamAPI.Folder, "workshop");

        static string ItemFolder(PublishedFileId_t item) => Path.Combine(WorkshopFolder, item.ToString());

        static List<ulong> CreatedItems() => File.Exists(ItemsFile) ? File.ReadAllLines(ItemsFile).Select(ulong.Parse).ToList() : new List<ulong>();

        static ulong[] SubscribedItems() =>
            Directory.Exists(WorkshopFolder) ? Directory.GetDirectories(WorkshopFolder).Select(d => ulong.Parse(Path.GetFileName(d))).OrderBy(id => id).ToArray() : new ulong[0];

        internal static void Reset() => updates.Clear();

        /// <summary>The new item gets the id after the last one created.</summary>
        public static SteamAPICall_t CreateItem(AppId_t nConsumerAppId, EWorkshopFileType eFileType)
        {
            // Ids here count up from 1 on this machine, unlike Steam, whose servers assign each
            // new item's id.
            ulong id = CreatedItems().DefaultIfEmpty(0UL).Max() + 1;
            Directory.CreateDirectory(SteamAPI.Folder);
            File.AppendAllLines(ItemsFile, new[] { id.ToString() });
            return CallResults.Post(new CreateItemResult_t { m_eResult = EResult.k_EResultOK, m_nPublishedFileId = new PublishedFileId_t(id) });
        }

        public static UGCUpdateHandle_t StartItemUpdate(AppId_t nConsumerAppId, PublishedFileId_t nPublishedFileID)
        {
            updates[++lastHandle] = new ItemUpdate { item = nPublishedFileID };
            return new UGCUpdateHandle_t(lastHandle);
        }

        /// <summary>
        /// This setter and the next three only check that the handle is open and discard their
        /// value in this stub; Steam applies the title, description, visibility and preview to the
        /// item when the update is submitted.
        /// </summary>
        public static bool SetItemTitle(UGCUpdateHandle_t handle, string pchTitle) => updates.ContainsKey(handle.m_UGCUpdateHandle);

        public static bool SetItemDescription(UGCUpdateHandle_t handle, string pchDescription) => updates.ContainsKey(handle.m_UGCUpdateHandle);

        public static bool SetItemVisibility(UGCUpdateHandle_t handle, ERemoteStoragePublishedFileVisibility eVisibility) => updates.ContainsKey(handle.m_UGCUpdateHandle);

        public static bool SetItemPreview(UGCUpdateHandle_t handle, string pszPreviewFile) => updates.ContainsKey(handle.m_UGCUpdateHandle);

        public static bool SetItemContent(UGCUpdateHandle_t handle, string pszContentFolder)
        {
            if (!updates.TryGetValue(handle.m_UGCUpdateHandle, out ItemUpdate update)) return false;
            update.content = pszContentFolder;
            return true;
        }

        /// <summary>An item never created is not found; otherwise its content, if set, replaces what its folder held.</summary>
        public static SteamAPICall_t SubmitItemUpdate(UGCUpdateHandle_t handle, string pchChangeNote)
        {
            ItemUpdate update = updates[handle.m_UGCUpdateHandle];
            updates.Remove(handle.m_UGCUpdateHandle);
            var result = new SubmitItemUpdateResult_t { m_eResult = EResult.k_EResultFileNotFound, m_nPublishedFileId = update.item };
            if (CreatedItems().Contains(update.item.m_PublishedFileId))
            {
                if (update.content != null)
                {
                    string folder = ItemFolder(update.item);
                    if (Directory.Exists(folder)) Directory.Delete(folder, true);
                    CopyFolder(update.content, folder);
                }
                result.m_eResult = EResult.k_EResultOK;
            }
            return CallResults.Post(result);
        }

        static void CopyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string dir in Directory.GetDirectories(from, "*", SearchOption.AllDirectories))
                Directory.CreateDirectory(Path.Combine(to, Path.GetRelativePath(from, dir)));
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
                File.Copy(file, Path.Combine(to, Path.GetRelativePath(from, file)));
        }

        public static uint GetNumSubscribedItems() => (uint)SubscribedItems().Length;

        public static uint GetSubscribedItems(PublishedFileId_t[] pvecPublishedFileID, uint cMaxEntries)
        {
            ulong[] ids = SubscribedItems();
            uint count = Math.Min(cMaxEntries, (uint)ids.Length);
            for (int i = 0; i < count; i++) pvecPublishedFileID[i] = new PublishedFileId_t(ids[i]);
            return count;
        }

        public static uint GetItemState(PublishedFileId_t nPublishedFileID) =>
            Directory.Exists(ItemFolder(nPublishedFileID)) ? (uint)(EItemState.k_EItemStateSubscribed | EItemState.k_EItemStateInstalled) : (uint)EItemState.k_EItemStateNone;

        /// <summary>
        /// cchFolderSize is ignored, so the returned path is never cut to that length as
        /// Steamworks.NET would do.
        /// </summary>
        public static bool GetItemInstallInfo(PublishedFileId_t nPublishedFileID, out ulong punSizeOnDisk, out string pchFolder, uint cchFolderSize, out uint punTimeStamp)
        {
            string folder = ItemFolder(nPublishedFileID);
            if (!Directory.Exists(folder))
            {
                punSizeOnDisk = 0;
                pchFolder = null;
                punTimeStamp = 0;
                return false;
            }
            punSizeOnDisk = (ulong)new DirectoryInfo(folder).GetFiles("*", SearchOption.AllDirectories).Sum(f => f.Length);
            pchFolder = folder;
            punTimeStamp = (uint)new DateTimeOffset(Directory.GetLastWriteTimeUtc(folder)).ToUnixTimeSeconds();
            return true;
        }
    }
}
