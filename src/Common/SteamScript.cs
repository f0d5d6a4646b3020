/*
 * Connects the game to Steam. At start it collects installed workshop folders plus the local mods
 * folder, hands that list to the item, mod and weapon-position loaders, and registers the upload
 * console commands. Workshop uploads run as chained asynchronous calls: creating an item ends in
 * CreateItemFinished, which fills in and submits the item, and every submit ends in
 * SubmitItemFinished. A static helper unlocks achievements.
 */
using Assets.IntenseTPS.Scripts.Inventory;
using Assets.IntenseTPS.Scripts.Other;
using IngameDebugConsole;
using Steamworks;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Common
{
    public class SteamScript : GenSingleton<SteamScript>
    {
        // Steam app id
        private const uint WorkshopAppId = 0u;

        /// <summary>
        /// These wrappers route Steam's asynchronous answers to the callbacks below, and they exist
        /// only if Steam was initialized when OnEnable ran.
        /// </summary>
        private CallResult<CreateItemResult_t> cr_createItem;
        private CallResult<SubmitItemUpdateResult_t> cr_submitItem;

        /// <summary>
        /// The empty override means the base class's Awake logic does not run for this component.
        /// </summary>
        protected override void Awake()
        {
        }
        protected void Start()
        {
            // Because loaded is set afterwards, a later pass skips loading mods and registering
            // commands again.
            if (!loaded)
            {
                print("steam start");
                List<string> modpath = new List<string>();
                if (SteamManager.Initialized)
                {
                    print(SteamFriends.GetPersonaName());
                    modpath = GetWorkshopItemFolderPath();
                }
                // The local folder is appended last. With Steam offline it is the only path;
                // otherwise workshop folders come first.
                modpath.Add(Application.streamingAssetsPath + "/mods/");
                GenSingleton<ItemPrefabDictionary>.Instance.ItemInitialize(modpath);
                GenSingleton<GameManager>.Instance.ModInitialize(modpath);
                GenSingleton<XmlSerializeDeserialize>.Instance.LoadAddedWeaponPosDB(modpath);

                DebugLogConsole.AddCommand("workshop_create", "读取upload文件夹的第一个文件并创建到Steam创意工坊", () => CreateWorkshopItem());
                DebugLogConsole.AddCommand<string>("workshop_update", "设定创意工坊物品ID，读取upload文件夹的第一个文件,之后更新到Steam创意工坊  格式：workshop_update(空格)更新物体的创意工坊ID", (upid) => UpdateWorkshop(upid));
            }
            loaded = true;
        }

        //Steamworks 成就
        public static void UnlockAchievement(string name)
        {
            if (SteamManager.Initialized)
            {
                // The out value reports whether the achievement is already unlocked. Only a locked
                // one is set and stored, so repeat calls write nothing.
                SteamUserStats.GetAchievement(name, out bool success);
                if (!success)
                {
                    SteamUserStats.SetAchievement(name);
                    SteamUserStats.StoreStats();
                }
            }
        }

        //上传创意工坊物品
        private void OnEnable()
        {
            if (SteamManager.Initialized)
            {
                cr_createItem = CallResult<CreateItemResult_t>.Create(CreateItemFinished);
                cr_submitItem = CallResult<SubmitItemUpdateResult_t>.Create(SubmitItemFinished);
            }
        }
        public void CreateWorkshopItem()
        {
            if (SteamManager.Initialized)
            {

                // CreateItem returns a call handle at once, and binding it to cr_createItem
                // delivers the finished result to CreateItemFinished.
                SteamAPICall_t handle = SteamUGC.CreateItem((AppId_t)WorkshopAppId, EWorkshopFileType.k_EWorkshopFileTypeCommunity);
                cr_createItem.Set(handle, null);
            }
            else
            {
                print("steam offline");
            }
        }

        private void CreateItemFinished(CreateItemResult_t result, bool bFailure)
        {
            string up_path;
            // If the upload folder is missing or empty, the freshly created item gets no content
            // submitted.
            if (GetUnloadFilePath() is string s) { up_path = s; }
            else return;

            print(result.m_eResult.ToString());
            if (result.m_eResult == EResult.k_EResultOK)
            {
                PublishedFileId_t fileid = result.m_nPublishedFileId;

                // The new published id opens a single update that sets the title, description,
                // public visibility, the whole upload folder as content and the preview image
                // before one submit.
                UGCUpdateHandle_t updatehandle = SteamUGC.StartItemUpdate((AppId_t)WorkshopAppId, fileid);
                SteamUGC.SetItemTitle(updatehandle, "unnamed EERIE mod");
                SteamUGC.SetItemDescription(updatehandle, "no description");
                SteamUGC.SetItemVisibility(updatehandle, ERemoteStoragePublishedFileVisibility.k_ERemoteStoragePublishedFileVisibilityPublic);
                SteamUGC.SetItemContent(updatehandle, up_path);
                SteamUGC.SetItemPreview(updatehandle, Application.streamingAssetsPath + "/workshop.png");

                print(up_path);

                var handle = SteamUGC.SubmitItemUpdate(updatehandle, "create item time:" + System.DateTime.Now.ToString());
                cr_submitItem.Set(handle, null);
            }
        }
        private void SubmitItemFinished(SubmitItemUpdateResult_t result, bool bFailure)
        {
            print(result.m_eResult.ToString());
            if (result.m_eResult == EResult.k_EResultOK)
            {
                print("Submit item ok,id:" + result.m_nPublishedFileId);
            }
        }


        //更新创意工坊物品    使用ID
        private void UpdateWorkshop(string upid)
        {
            string up_path;
            ulong publishedId;
            if (GetUnloadFilePath() is string s)
            {
                up_path = s;
                // The id must be a decimal unsigned 64-bit number. ulong.Parse throws on anything
                // else, so no update starts.
                publishedId = ulong.Parse(upid);
                print(publishedId);
            }
            else return;

            PublishedFileId_t fileid = (PublishedFileId_t)publishedId;
            UGCUpdateHandle_t updatehandle = SteamUGC.StartItemUpdate((AppId_t)WorkshopAppId, fileid);
            SteamUGC.SetItemContent(updatehandle, up_path);

            var handle = SteamUGC.SubmitItemUpdate(updatehandle, "update item time:" + System.DateTime.Now.ToString());
            cr_submitItem.Set(handle, null);
        }

        //创意工坊下载路径列表
        private List<string> GetWorkshopItemFolderPath()
        {
            List<string> item_paths = new List<string>();

            uint num_items = SteamUGC.GetNumSubscribedItems();
            PublishedFileId_t[] items = new PublishedFileId_t[num_items];
            SteamUGC.GetSubscribedItems(items, num_items);

            foreach (var item in items)
            {
                uint state = SteamUGC.GetItemState(item);
                // The state is a bit mask, and only items with the installed bit have a folder to
                // read. Subscribed but undownloaded items are skipped.
                if ((state & (uint)EItemState.k_EItemStateInstalled) == (uint)EItemState.k_EItemStateInstalled)
                {
                    UInt64 punSizeOnDisk;
                    string pchFolderPath;
                    uint punTimeStamp;
                    uint cchFolderSize = 300;

                    // Items whose install info can't be read are left out of the list.
                    if (SteamUGC.GetItemInstallInfo(item, out punSizeOnDisk, out pchFolderPath, cchFolderSize, out punTimeStamp))
                    {
                        item_paths.Add(pchFolderPath);
                    }
                }
            }
            print("workshop item add" + item_paths.Count);
            return item_paths;
        }

        //上传创意工坊文件路径
        string GetUnloadFilePath()
        {
            // Returns the folder itself, not a file, and only when it exists and holds at least
            // one file at any depth; otherwise it logs and returns null.
            string unload_path = Application.streamingAssetsPath + "/upload/";
            if (Directory.Exists(unload_path))
            {
                if (new DirectoryInfo(unload_path).GetFiles("*", SearchOption.AllDirectories).Length == 0)
                {
                    print("upload file is empty ");
                    return null;
                }
                else return unload_path;
            }
            else
            {
                print("upload file is empty ");
                return null;
            }
        }

    }

}
