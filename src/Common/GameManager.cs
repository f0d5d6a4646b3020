/*
 * Holds game-wide state that survives scene changes: it scans mod folders for character, stage and
 * campaign files, keeps faction rosters of AI prefabs for the current campaign, and drives map
 * loading. LoadAMap splits a position code into map and entrance. A built-in stage goes straight
 * to an async scene load. A mod stage first loads its asset bundle and then the scene. In both
 * cases Update moves the loading bar and allows scene activation once the bar is full. Static
 * fields carry difficulty, language, pause and menu state for other systems, and SaveGame, SetPolt
 * and FindAllMissionTagForACharacter link saved mission progress to minimap tags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Assets.IntenseTPS.Scripts.AI.AIDirectors.Humanoid;
using Assets.IntenseTPS.Scripts.Controllers;
using Assets.IntenseTPS.Scripts.Controllers.GameCameras.Cameras.CameraShakers;
using Assets.IntenseTPS.Scripts.Level;
using Assets.IntenseTPS.Scripts.Other;
using Assets.IntenseTPS.Scripts.Vehicles;
using DynamicCSharp;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assets.IntenseTPS.Scripts.Common
{
    public class GameManager : GenSingleton<GameManager>
    {
        //******Global app vars:
        public AsyncOperation AsyncOperation = null;//异步加载进度控制

        //background
        private int nowProcess = 0;
        /// <summary>
        /// nowProcess, above, is the percentage shown on the loading bar and climbs one step per
        /// frame toward this target; both stay in 0 to 100 and LoadScene resets both to 0.
        /// </summary>
        private int targetProcess = 0;

        /// <summary>
        /// ModInitialize sets this to the first campaign and LoadACampaign may swap it;
        /// TakeAllAiIntoSlot and missionsOfThisGame read it, so it must be set before either runs.
        /// </summary>
        [HideInInspector]
        public Campaign campaign;
        public List<Campaign> campaigns;

        //跟武器相关，武器音效配置在gamemanger
        [Header("***weapon Sound***")]
        public AudioClip seimSound;
        /// <summary>
        /// Together with seimSound above, these six clips are chosen by WeaponSound with indexes 0
        /// to 5, in the order they are declared.
        /// </summary>
        public AudioClip pullOutSound;
        public AudioClip hostSound;
        public AudioClip aimSound;
        public AudioClip drySound;
        public AudioClip sightSound;

        [Header("***for player***")]
        //跟角色相关，主角动画控制对象在gamemanger
        public RuntimeAnimatorController humanController;
        public GameObject ReboundFx;
        //ai声音
        [Header("***Ai voice***")]
        public AudioSource voiceSet;//AI说话器

        //================
        //***CameraShakers***
        [Header("***camShakers***")]
        public List<CamShakerBase> defCamShakers;

        public List<CamShakerBase> fireCamShakersLevel0;
        public List<CamShakerBase> fireCamShakersLevel1;
        public List<CamShakerBase> fireCamShakersLevel2; // Used in assault riffle in 7.62
        public List<CamShakerBase> fireCamShakersLevel3;

        public Action<bool> onlanguageChange;
        //***CameraShakers***
            [Header("***Characters***")]
        public List<GameObject> characters;
        /// <summary>
        /// Reads through the current campaign on every access, so it follows LoadACampaign swaps
        /// and throws if campaign is still null.
        /// </summary>
        public List<Mission> missionsOfThisGame => campaign. missions;
        /// <summary>
        /// Shares Inventory's id-to-object dictionary instead of keeping a copy;
        /// GetObjFromDictionary looks ids up here.
        /// </summary>
        private static Dictionary<int, LevelObject> levelObjDictionary => Inventory.ItemPrefabDictionary.levelObjDictionary;

        [HideInInspector]
        public  List<GameObject> redForce=new List<GameObject>();
        [HideInInspector]
        public List<GameObject> blueForce=new List<GameObject>();
        [HideInInspector]
        public List<GameObject> greenForce= new List<GameObject>();
        [HideInInspector]
        public List<GameObject> neutral=new List<GameObject>();

        //***Ai Agents list***
        [Header("***AI Agents for all faction***")]
        public List<GameObject> allAiAgents;//所有阵营下的ai

        [Header("***maps***")]
        public Sprite defMapIcon;
        /// <summary>
        /// Built-in maps plus mod stages appended by SetModStage; LoadAMap matches the first part
        /// of a position code against mapName here.
        /// </summary>
        public List<Map> mapsOfThisGame;

        public static float mouseSensitivity;
        public static float mouseSensitivityZoomIn;

        /// <summary>
        /// Name of the mod stage whose bundle is loading; OnFinish uses it as the scene name and
        /// UnloadMapAsst clears it.
        /// </summary>
        private string tempModMap;
        /// <summary>
        /// The loaded mod stage bundle, kept until UnloadMapAsst releases it before the next map
        /// load.
        /// </summary>
        private AssetBundle mapbundle;
        public static bool inDev=false;
        /// <summary>
        /// Set when a map load starts; while it is true LoadAMap ignores new requests and Update
        /// drives the loading bar.
        /// </summary>
        public static bool mapLoading=false;
        public static bool gamePased=false;
        public static bool english=false;
        public static bool zoomIn=false;

        //For BehaviourTree
        public static readonly short carOverridePriority = 6;
        public static readonly short weaponOverridePriority = 5;
        public static readonly short throwOverridePriority = 3;
        public static readonly short coverOverridePriority = 1;
        public static readonly short locomOverridePriority = 2;
        public static readonly short playerMenuNHudManagerOnMenuActivatePriority = -1;
        public static readonly float deadAgentDestroyTime = 40;

        public static readonly string gearEquipItemOptionName = "装备";
        public static readonly string eatItemOptionName = "使用";

        //AIShooterFireInRangeOptimizeP controls normal or special bullet using this vars.
        public static float normalProbability = 0.6f;
        public static float specialProbability = 0.3f;

        //To make the AI's gun spread mult.
        public static readonly float overallMult = 0.2f;
        public static readonly float blindSpreadMult = 2f;
        public static readonly float walkSpreadMult = 1f;
        public static readonly float runSpreadMult = 2f;
        public static readonly Vector2 hipAddISpread = new Vector2(5, 5);
        public static readonly Vector2 blindAddISpread = new Vector2(10, 10);
        public static readonly Vector2 walkAddISpread = new Vector2(0.8f, 0.8f);
        public static readonly Vector2 runAddISpread = new Vector2(1.6f, 1.6f);

        //难度
        public static float deAlarmSpeed = 0.05f;//解除警戒所需时间，与玩家间距离变化而变化
        /// <summary>
        /// LoadAMap sets this to the part of the position code after the dash.
        /// </summary>
        public static string _targetEntranceName = "".ToString();
        public static string _curMapName = "".ToString();
        public static bool mainMuen = true;
        public static bool quiting=false;

        /// <summary>
        /// SetDifficulty sets both multipliers along with deAlarmSpeed.
        /// </summary>
        public static float playerDamageMuti = 1;
        public static float overallDamageMuti = 1;
        /// <summary>
        /// 0, 1 and 2 choose preset values in SetDifficulty; any other value takes the default
        /// branch there.
        /// </summary>
        public static int difficulty = 0;
        [HideInInspector]
        public static bool loadANewgame = false;
        public static string _curMap = "";
        public static DynamicCSharp.ScriptDomain domain;
        /// <summary>
        /// Every .png found under the mod paths; LoadModsFile matches stage files against these by
        /// base name to find map icons.
        /// </summary>
        public List<FileInfo> pngs;
        /// <summary>
        /// Index 0 to 5 picks one of the weapon clips in declaration order; any other index leaves
        /// the clip null, and the result is passed to MainUI.UiSound.
        /// </summary>
        public static void WeaponSound(int _t)
        {
            AudioClip _clip=null;
            switch (_t)
            {
                case 0:
                    _clip = GenSingleton<GameManager>.Instance.seimSound;
                    break;
                case 1:
                    _clip = GenSingleton<GameManager>.Instance.pullOutSound;
                    break;
                case 2:
                    _clip = GenSingleton<GameManager>.Instance.hostSound;
                    break;
                case 3:
                    _clip = GenSingleton<GameManager>.Instance.aimSound;
                    break;
                case 4:
                    _clip = GenSingleton<GameManager>.Instance.drySound;
                    break;
                case 5:
                    _clip = GenSingleton<GameManager>.Instance.sightSound;
                    break;
            }
            MainUI.UiSound(_clip);
        }

        protected override void Awake()
        {
            // loaded is a static of GenSingleton<GameManager>, shared by every GameManager, and
            // base.Awake sets it true; the first copy sets up pause, language and the script
            // domain, and any copy that arrives later with another scene takes the else branch.
            if (!loaded)
            {
                GamePased(false);
                GenSingleton<MainUI>.Instance.loadTip.SetActive(false);
                english = Settings.Instance.english;
              
                DontDestroyOnLoad(gameObject);
              
                domain = ScriptDomain.CreateDomain("ModScriptDomain",true);
            }
            else
            {
                // Destroy takes effect at the end of the frame, so the frame rate, time scale and
                // toggle lines below still run for the duplicate.
                Destroy(gameObject);
            }
            Application.targetFrameRate = 90;
            Time.timeScale = 1f;
            base.Awake();
            GenSingleton<MainUI>.Instance.eng.isOn = english;
        }

        // Update is called once per frame
        void Update()
        {

            if (mapLoading)
            {
                //************startloading****************
                if (AsyncOperation == null)
                {
                    return;
                }

                // While allowSceneActivation is false the reported progress stops at 0.9, so 0.9
                // or more counts as full; for example, progress 0.45 gives a target of 45.
                if (AsyncOperation.progress < 0.9f)
                {
                    targetProcess = (int) (AsyncOperation.progress * 100);
                }
                else
                {
                    targetProcess = 100;
                }
                if (nowProcess < targetProcess)
                {
                    // The bar moves one percent per frame, so with the 90 fps target set in Awake
                    // an empty-to-full load takes at least 100 frames, about 1.1 seconds, even if
                    // the scene is ready sooner.
                    nowProcess++;
                }
                GenSingleton<MainUI>.Instance.loadSlider.value = nowProcess / 100f;

                if (nowProcess == 100)
                {
                    // LoadScene withholds activation, so the scene does not switch until the
                    // displayed bar reaches 100.
                    AsyncOperation.allowSceneActivation = true;
                }
            }
        }

        /// <summary>
        /// Order matters: mods must be read first so that mod campaigns and AI prefabs are in the
        /// lists, a campaign must be chosen before TakeAllAiIntoSlot filters by its id, and save
        /// tags are then built for every campaign, mods included.
        /// </summary>
        public void ModInitialize(List<string> steamPath)
        {

            LoadModsFile(steamPath);
            
            // Assumes campaigns holds at least one entry after mod loading; an empty list throws
            // here.
            campaign = campaigns[0];
            TakeAllAiIntoSlot();
       
            TryGenSaveTag();
        }

        /// <summary>
        /// A missing id makes the dictionary indexer throw; the catch logs the id and returns null,
        /// so callers must check for null.
        /// </summary>
        public static LevelObject GetObjFromDictionary(int _id)
        {
            try
            {
                return levelObjDictionary[_id];
            }
            catch (Exception)
            {
                Debug.Log("level obj Not Found with this id: "+_id);
                return null;
            }
        }

        /// <summary>
        /// Clears the menu's save tags and adds one per campaign, reading each campaign's saved
        /// position and date through its new-game entrance code with the new-game flag off.
        /// </summary>
        public void TryGenSaveTag()
        {
            GenSingleton<MainUI>.Instance.ClearSaveTag();

            foreach (Campaign _campaign in campaigns)
            {
                XmlSerializeDeserialize.MissionData _missionData =
                    XmlSerializeDeserialize.GetMatchingMissionData(_campaign.campaignId, _campaign.newGameEnrtanCode,
                        false);
                GenSingleton<MainUI>.Instance.AddASaveTag(_campaign,_missionData.playerSavePosition, _missionData.saveDate);
            }
        }

        /// <summary>
        /// Selects the campaign with a matching id, falling back to the first entry when no id
        /// matches.
        /// </summary>
        public void LoadACampaign(int id)
        {
          bool find=false;
          Campaign _campaign = campaigns[0];
  
            foreach (var C in campaigns)
            {
                if (id == C.campaignId)
                {
                    _campaign = C;
                    find = true;
                    break;
                }
            }

            if (!find)
            {
                print($"campaigns not found with:{id}" + "will load empty campaign");

              _campaign = campaigns[0];
            }

            // Rebuilds the faction rosters only when the selection changes, so loading the same
            // campaign again keeps the current lists.
            if (_campaign != campaign)
            {
                campaign = _campaign;

                TakeAllAiIntoSlot();
            }

          

     
        }

        /// <summary>
        /// Each path is searched recursively; a path that does not exist is skipped. Names are
        /// checked with case-sensitive EndsWith, so "Map.PNG" is not taken as an icon.
        /// </summary>
        private void LoadModsFile(List<string> _steamPath)
        {
            // Created once before the loop, so icons found under an earlier path can also match
            // stages under a later one.
            pngs = new List<FileInfo>();
            foreach (var _path in _steamPath)
            {
                //检测资源文件是否存在
                if (System.IO.Directory.Exists(_path))
                {
                    DirectoryInfo directory = new DirectoryInfo(_path);
                    FileInfo[] files = directory.GetFiles("*", SearchOption.AllDirectories);

                    // All .png files are collected in a first pass so that a stage can find its
                    // icon whatever order the files are listed in.
                    for (int j = 0; j<files.Length; j++)
                    {
                        if (files[j].Name.EndsWith(".png"))
                        {
                            pngs.Add(files[j]);
                        }
                    }

                    for (int i = 0; i < files.Length; i++)
                    {
                        if (files[i].Name.EndsWith(".efigure"))
                        {
                            
                            // Character bundles are loaded at once and their prefabs taken over;
                            // the bundle itself is not unloaded here.
                            var _fig = AssetBundle.LoadFromFile(files[i].FullName);
                            if (_fig)
                            {
                                LoadCharactersMod(_fig);
                            }
                        }
                        else if (files[i].Name.EndsWith(".estage"))
                        {
                            
                            Sprite _icon = defMapIcon;
                           string[] tempNames = files[i].Name.Split('.');

                            if (pngs.Count != 0)
                            {
                                foreach (var png in pngs)
                                {
                                    // Matches on the text before the first dot, so "desert.estage"
                                    // takes "desert.png"; without a match the stage keeps
                                    // defMapIcon.
                                    if (png.Name.Split('.')[0] == tempNames[0])
                                    {
                                        _icon = GetImageFormFile(png.FullName);
                                        print(png.Name);
                                        break;
                                    }
                                }
                            }
                            
                            // The stage bundle is not opened here; only its path is stored, and
                            // LoadAMapFormFile opens it when the map is chosen.
                            SetModStage(tempNames[0],files[i].FullName,_icon );
                        }
                        else if (files[i].Name.EndsWith(".ecampaign"))
                        {
                            var _cam = AssetBundle.LoadFromFile(files[i].FullName);
                            if (_cam)
                            {
                                // Mod campaigns go after the existing entries, so they are never
                                // the one ModInitialize picks unless the inspector list was empty.
                                Campaign[] _campaigns = _cam.LoadAllAssets<Campaign>();
                                foreach (var modCampaign in _campaigns)
                                {
                                    campaigns.Add(modCampaign);
                                    MainUI.AddModNum(true);
                                    print("mod campaigns add,named:"+ modCampaign.CampaignName);
                                }
                                
                            }
                          
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The 1x1 texture is resized by LoadImage to the decoded image size, and the sprite covers
        /// the whole texture with its pivot at the bottom-left corner.
        /// </summary>
        public Sprite GetImageFormFile(string path)
        {
            //------Texture2D
            Texture2D texture = new Texture2D(1, 1);//参数是指纹理的尺寸，增加效率，注意下面loadimage，会自动改变大小
            //------定义图片读取流
            FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
            fs.Seek(0, SeekOrigin.Begin);//偏移量从0开始
            //创建文件放入字节数组
            byte[] tempbyte = new byte[fs.Length];
            fs.Read(tempbyte, 0, (int)fs.Length);//将图片数据读取到字节数组 tempbyte
            fs.Close(); fs.Dispose(); fs = null;
            //--------载入图片数据
            texture.LoadImage(tempbyte);
            //------转场2D对象
            return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.0f, 0.0f));
        }
///byte数组
public static byte[] ReadPNG(string path)
{
    //------定义图片读取流
    FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
    fs.Seek(0, SeekOrigin.Begin);//偏移量从0开始
    //创建文件放入字节数组
    byte[] tempbyte = new byte[fs.Length];
    fs.Read(tempbyte, 0, (int)fs.Length);//将图片数据读取到字节数组 tempbyte
    fs.Close(); fs.Dispose(); fs = null;

    // Returns the raw file bytes without decoding them; GetImageFormFile does the same read and
    // then decodes the bytes into a texture.
    return tempbyte;
}

        /// <summary>
        /// Registers a mod stage as a Map with the mod flag set, so LoadAMap loads it from its
        /// bundle path instead of by scene name.
        /// </summary>
        private  void SetModStage(string _name,string _path,Sprite _icon)
        {
            Map _map = new Map(_name,true,_path,_icon);
            mapsOfThisGame.Add(_map);
            MainUI.AddModNum(false);
        }

        /// <summary>
        /// A prefab with a CharacterManager becomes a playable character even if it also has
        /// AgentHealth; only prefabs with AgentHealth alone join the AI list, and other prefabs are
        /// ignored.
        /// </summary>
        private void LoadCharactersMod(AssetBundle _mod)
        {
            var _datas = _mod.LoadAllAssets<GameObject>();

            foreach (var _data in _datas)
            {
                CharacterManager _info = _data.GetComponent<CharacterManager>();
                AgentHealth _aiInfo=_data.GetComponent<AgentHealth>();
                if (_info)
                {
                    characters.Add(_data);
                    MainUI.AddModNum(false);
                    print("mod character add,named:" + _data.name);
                }
                else if (_aiInfo)
                {
                    allAiAgents.Add(_data);
                    MainUI.AddModNum(false);
                    print("mod AI character add,named:" + _data.name);
                }
                
            }


        }

        /// <summary>
        /// Lower levels slow the player damage multiplier: level 0 gives 0.25, level 2 gives 1 with
        /// the overall multiplier at 2.5. deAlarmSpeed halves at each level, from 0.1 to 0.025.
        /// </summary>
        public static void SetDifficulty(int _difficulty)
        {
            difficulty = _difficulty;

            switch (_difficulty)
            {
                case 0:
                    deAlarmSpeed = 0.1f;
                    playerDamageMuti = 0.25f;
                    overallDamageMuti = 1f;
                    break;
                case 1:
                    deAlarmSpeed = 0.05f;
                    playerDamageMuti = 0.5f;
                    overallDamageMuti = 1f;
                    break;
                case 2:
                    deAlarmSpeed = 0.025f;
                    playerDamageMuti = 1f;
                    overallDamageMuti = 2.5f;
                    break;
                // Out-of-range values such as -1 or 3 get the lowest player damage, 0.15, yet
                // difficulty still stores the raw value passed to ShowDiffcult.
                default:
                    deAlarmSpeed = 0.1f;
                    playerDamageMuti =0.15f;
                    overallDamageMuti = 1f;
                    break;
            }
            GenSingleton<MainUI>.Instance.ShowDiffcult(_difficulty);
        }

        /// <summary>
        /// Clears the player slot, marks menu mode, switches to the empty scene and releases any
        /// loaded mod stage bundle.
        /// </summary>
        public static void BackToMainMuen()
        {
            PlayerSlot.Instance.ClearSlot();
            mainMuen = true;
            _curMap = "";
            SceneManager.LoadSceneAsync("realEmpty");
            GenSingleton<GameManager>.Instance.UnloadMapAsst();
        }
        public static void GamePased(bool _pased)
        {
            gamePased = _pased;
            GenSingleton<MainUI>.Instance.pasTip.SetActive(_pased);
            
            if (_pased)
            {
                // Pausing slows time to 0.3 instead of stopping it, so scaled timers keep running
                // slowly; End waits in real time for this reason.
                Time.timeScale = 0.3f;
            }
            else
            {
                Time.timeScale = 1f;
            }
        }

        /// <summary>
        /// Expects a code of the form "map-entrance", for example "harbor-dock" loads map "harbor"
        /// at entrance "dock"; a code without a dash throws when the second part is read.
        /// </summary>
        public static void LoadAMap(string posCode)
        {
            if (mapLoading)
            {
                return;
            }
            // Any previous mod bundle is released before matching, even if the code then matches
            // no map and the method returns.
            GenSingleton<GameManager>.Instance.UnloadMapAsst();

            string[] _splitPos = posCode.Split('-');
            _targetEntranceName = _splitPos[1];
            string _mapName = "";
            bool _findStage = false;
            foreach (var _map in GenSingleton<GameManager>.Instance.mapsOfThisGame)
            {
                if (_splitPos[0]==_map.mapName)
                {
                    _mapName = _map.mapName;
                    GenSingleton<MainUI>.Instance.mapicon.sprite = _map.sprite;
                    GenSingleton<MainUI>.Instance.mapname.text = _map.mapName;
                    _findStage = true;
                    // A mod stage goes through LoadAMapFormFile, which sets mapLoading and the
                    // loading tip itself and starts the scene load only after its bundle has
                    // loaded.
                    if (_map.mod)//mod stage
                    {
                        GenSingleton<GameManager>.Instance.tempModMap = _map.mapName;
                        _curMap = _mapName;
                        GenSingleton<GameManager>.Instance.LoadAMapFormFile(_map.assetPath);

                        return;
                    }

                    break;
                }
            }

            if (!_findStage)
            {
                return;
            }

            GenSingleton<MainUI>.Instance.dialogueWindow.ForceClear();
            PlayerSlot.Instance.ForecColseM();
            mapLoading = true;
            _curMap = _mapName;
         
            GenSingleton<MainUI>.Instance.loadTip.SetActive(true);
            // Started on the singleton instance because this method is static and cannot start a
            // coroutine itself.
            GenSingleton<GameManager>.Instance.StartCoroutine(GenSingleton<GameManager>.Instance.LoadScene(_mapName));
        }

        /// <summary>
        /// Leaves menu mode and records whether this is a new game before clearing the slot and
        /// loading the map named in the code.
        /// </summary>
        public static void LoadSavedLevel(string posCode,bool newGame=false)
        {
            mainMuen = false;
            loadANewgame = newGame;
            PlayerSlot.Instance.ClearSlot();
            LoadAMap(posCode);
        }


        /// <summary>
        /// 角色
        /// </summary>

        public void TakeAllAiIntoSlot()
        {
            // Rosters hold only agents that have both components, are flagged loadInEnemyGenerator
            // and carry the current campaign's id; faction values other than the four handled are
            // dropped.
            blueForce = new List<GameObject>();
            redForce = new List<GameObject>();
            greenForce = new List<GameObject>();
            neutral = new List<GameObject>();
            foreach (var _ai in allAiAgents)
            {
                AgentHealth _info = _ai.GetComponent<AgentHealth>();

                AIDirectorShooterWeaponManager _ctrl = _ai.GetComponent<AIDirectorShooterWeaponManager>();
                if (!_ctrl||!_info)
                {
                    continue;
                }

                if (_ctrl.loadInEnemyGenerator&&_ctrl.adaptiveCampaignId==campaign.campaignId)
                {
                    switch (_info.faction)
                    {
                        case Faction.Red:
                            redForce.Add(_ai);
                            break;
                        case Faction.Blue:
                            blueForce.Add(_ai);
                            break;
                        case Faction.Green:
                            greenForce.Add(_ai);
                            break;
                        case Faction.Neutral:
                            neutral.Add(_ai);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Opens the mod stage bundle asynchronously; OnUpdate reports progress to the loading bar
        /// and OnFinish then starts the scene load.
        /// </summary>
        public void LoadAMapFormFile(string path)
        {
            PlayerSlot.Instance.ForecColseM();
          
            GenSingleton<MainUI>.Instance.loadTip.SetActive(true);
            mapLoading = true;
            StartCoroutine(LoadABFileAsync(path, OnFinish, OnUpdate));
            
        }
        IEnumerator LoadABFileAsync(string abFullPath, Action<AssetBundle>finishCallBack, Action<float>updateCallBack = null)
        {
            AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(abFullPath);
            while (!request.isDone)
            {
                updateCallBack?.Invoke(request.progress);//委托
                yield return null;
            }
         
            // Yielding the request after isDone is already true finishes at once; assetBundle is
            // read only after loading completes.
            yield return request;
         
            finishCallBack?.Invoke(request.assetBundle);
        }
        private void OnUpdate(float progress)
        {
            GenSingleton<MainUI>.Instance.loadSlider.value = progress;
        }

        /// <summary>
        /// Keeps the bundle so UnloadMapAsst can release it, then loads the scene named by
        /// tempModMap, which must match a scene inside that bundle.
        /// </summary>
        private void OnFinish(AssetBundle bundle)
        {
            mapbundle = bundle;
            GenSingleton<GameManager>.Instance.StartCoroutine(GenSingleton<GameManager>.Instance.LoadScene(tempModMap));
        }
        

        //卸载ab包
        public void UnloadMapAsst()
        {
            if (mapbundle)
            {
                // Passing true also destroys objects already loaded from the bundle, so this runs
                // only when the old stage is being left.
                mapbundle.Unload(true);
                mapbundle = null;
                tempModMap = "";
            }
         
        }

        /// <summary>
        /// Resets both progress counters and holds activation back so that Update can run the bar
        /// to 100 and then let the scene switch.
        /// </summary>
        private IEnumerator LoadScene(string _tagScene)
        {
            nowProcess = targetProcess = 0;
            AsyncOperation =  SceneManager.LoadSceneAsync(_tagScene);
            AsyncOperation.allowSceneActivation = false;
            yield return AsyncOperation;
        }

        /// <summary>
        /// Writes the new phase for a mission, saves without changing the position code, rebuilds
        /// minimap mission tags for the current player and reloads the level's plot.
        /// </summary>
        public static void SetPolt(int _missionCode,int _phasesCode)
        {
            XmlSerializeDeserialize.SaveMatchingMissionDataToFile(_missionCode, _phasesCode);
            SaveGame("", false, false);
             FindAllMissionTagForACharacter(PlayerSlot._curPlayerCode);
            ReloadPoltForLevel(true);
        }

        /// <summary>
        /// Does nothing when MainUI has no level manager, such as in the menu.
        /// </summary>
        public static void ReloadPoltForLevel(bool poltc)
        {
            if (GenSingleton<MainUI>.Instance.levelManager)
            {
                GenSingleton<MainUI>.Instance.levelManager.ReloadPlot(poltc);
            }
        }
        //do try load missionTag when change
        public static void FindAllMissionTagForACharacter(string _characterCode)
        {
            
            // The new-game flag is passed on so the lookup can return fresh data; a null
            // missionProgress means every mission starts at phase 0.
            int[] missionProgress = XmlSerializeDeserialize
                .GetMatchingMissionData(GenSingleton<GameManager>.Instance.campaign.campaignId, GenSingleton<GameManager>.Instance.campaign.newGameEnrtanCode, loadANewgame).missionProgress;

            if (loadANewgame)
            {
                SaveGame(GenSingleton<GameManager>.Instance.campaign.newGameEnrtanCode, true);
                loadANewgame = false;
            }
            
            GenSingleton<MainUI>.Instance.miniMap.ClearMissionTags();
            for (int i = 0; i < GenSingleton<GameManager>.Instance.missionsOfThisGame.Count; i++)
            {
                bool _result = true;
                // A blacklist mission is shown to every character except those listed; otherwise
                // only to those listed. With the default blacklist and an empty list, every
                // character sees it.
                if (GenSingleton<GameManager>.Instance.missionsOfThisGame[i].blacklist)
                {
                    if (GenSingleton<GameManager>.Instance.missionsOfThisGame[i].characterCodes
                        .Contains(_characterCode))
                    {
                        _result = false;
                    }
                }
                else if(!GenSingleton<GameManager>.Instance.missionsOfThisGame[i].characterCodes
                             .Contains(_characterCode))
                {
                    _result = false;
                }

                if (_result)
                {
                    int _phaseCode = 0;
                    //nothing to load
                    
                    if (missionProgress!=null)
                    {
                        // Progress is indexed by mission position, so its order must match the
                        // campaign's mission list.
                        _phaseCode = missionProgress[i];//Save数据
                    }
                    
                    // A phase whose name is empty in the current language gets no minimap tag.
                    if (GenSingleton<GameManager>.Instance.missionsOfThisGame[i].missionPhases[_phaseCode].phaseName!="")
                    {
                        GenSingleton<MainUI>.Instance.miniMap.FuckMissionTag(i, _phaseCode);

                    }
                }
            }
         }

        
        /// <summary>
        /// The quiting flag makes repeated calls do nothing; the save runs only in a level with a
        /// living player, then the app quits after a one-second real-time wait.
        /// </summary>
        public void EndGame()
        {
            if (quiting)
            {
                return;
            }

            GenSingleton<MainUI>.Instance.backgroud.alpha = 1;
           
         
            if (!mainMuen&&!PlayerSlot._playerDead)
            {
                SaveGame("",false,true);
            }
            
            GenSingleton<MainUI>.Instance.DefaultSound(1);
            quiting = true;
            
            StartCoroutine(End());
        }

        /// <summary>
        /// When the player is in a vehicle and the game is exiting, the vehicle's level object is
        /// saved at the player's current pose; otherwise level objects are saved with no position.
        /// The player file is written only when a player transform exists.
        /// </summary>
        public static void SaveGame(string _entranceName,bool _localed=true,bool _eixt=false)
        {
            bool _levelObjIsSaveComplete = false;
            if (PlayerSlot.playerTransform)
            {
                CarManagerInputModder vehicle = PlayerSlot.playerTransform.GetComponent<CarManagerInputModder>();
                if (vehicle&&_eixt)
                {
                    int vehicleIndex = 0;
                   
                        vehicleIndex =vehicle.vehicleEntance.GetComponent<LevelObject>().levelObjectId;
                        
                        XmlSerializeDeserialize.LevelObjectPosition _position = new XmlSerializeDeserialize.LevelObjectPosition
                        {
                            levelObjectId=vehicleIndex,
                            objectPos = PlayerSlot.playerTransform.position,
                            objectRot = PlayerSlot.playerTransform.rotation


                        };

                        _levelObjIsSaveComplete = GenSingleton<MainUI>.Instance.levelManager.SaveLevelObject(_position);
                }
                else
                {
                   _levelObjIsSaveComplete = GenSingleton<MainUI>.Instance.levelManager.SaveLevelObject(null);
                }
                
                   
                //step1 save position
                PlayerSlot.Instance.SaveFileForPlayer();
               
                
              
            }
            else
            {
              _levelObjIsSaveComplete = GenSingleton<MainUI>.Instance.levelManager.SaveLevelObject(null);
            }

            // Callers that pass false, such as SetPolt and EndGame, keep the stored entrance code
            // unchanged.
            if (_localed)
            {
                XmlSerializeDeserialize.SavePosCode(_entranceName);
            }
            //step2 save locked level objects  runtime data
            XmlSerializeDeserialize.SaveLevelPosToFile();
           
            
           
            
            GenSingleton<MainUI>.Instance.SaveTip(GenSingleton<MainUI>.Instance.levelManager.levelObjectCode, PlayerSlot._saveFileName,_levelObjIsSaveComplete);
        }

        /// <summary>
        /// WaitForSecondsRealtime ignores timeScale, so the one-second delay is not stretched while
        /// the game is slowed by a pause.
        /// </summary>
        public IEnumerator End()
        {
         
           
            
              yield return new WaitForSecondsRealtime(1f);
              Application.Quit();

        }

        /// <summary>
        /// A Neutral target can be hit only when hitNeutral is set; a Neutral attacker never hits
        /// anyone else; any two different non-neutral factions are hostile. Red against Blue
        /// returns true, and Red against Red returns false.
        /// </summary>
        public static bool Iff(Faction self,Faction target, bool hitNeutral = false)
        {
            if (target == Faction.Neutral) // Neutral
                return hitNeutral;
            if (self == Faction.Neutral || self == target)
                return false;
            return true;
        }


    }

    /// <summary>
    /// A mod map stores a bundle file path in assetPath; a built-in map is loaded by mapName as a
    /// scene.
    /// </summary>
    [Serializable]
    public class Map
    {
        public string mapName;
        public string assetPath;
        public bool mod;
        public Sprite sprite;

        public Map(string name,bool _mod, string _path, Sprite _icon)
        {
            mapName = name;
           sprite = _icon;
            mod = _mod;
            assetPath = _path;
        }
    }

    [Serializable]
    public class Mission
    {
        public Sprite missionIcon;
        public List<MissionPhase> missionPhases;

        /// <summary>
        /// Default blacklist with an empty list shows the mission to every character; see
        /// FindAllMissionTagForACharacter.
        /// </summary>
        public bool blacklist=true;
        public List<string> characterCodes=new List<string>();//characterCodes
    }

    /// <summary>
    /// phaseName picks the English or the other name by the static language flag each time it is
    /// read.
    /// </summary>
    [Serializable]
    public class MissionPhase
    {
        public string phaseMap;
        public string phaseNameE;
        public string phaseNameC;
        [HideInInspector]
        public string phaseName => GameManager.english ? phaseNameE : phaseNameC;
    }
}
