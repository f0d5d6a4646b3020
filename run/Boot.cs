/*
 * Builds the game's boot scene in code and registers the builders for the other scenes.
 * BuildBootScene creates an inactive Prefabs holder for templates and an inactive Managers root.
 * It hangs the manager, menu and player-slot components under that root and fills their fields
 * through the small UI factories at the end of the class, then activates the root. Only after
 * activation does it call into Gear and Enemies to wire up the player character. The window
 * builders wire button and slider listeners to the window instances they have just created, so
 * each window must exist before its buttons.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Assets.IntenseTPS.Scripts.Audio;
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Controllers.GameCameras.Cameras;
using Assets.IntenseTPS.Scripts.Controllers.GameCameras.Cameras.CameraShakers;
using Assets.IntenseTPS.Scripts.Controls;
using Assets.IntenseTPS.Scripts.Inventory;
using Assets.IntenseTPS.Scripts.Inventory.PlayerMenu;
using Assets.IntenseTPS.Scripts.Level;
using Assets.IntenseTPS.Scripts.Other;
using Assets.IntenseTPS.Scripts.UI;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Run
{
    /// <summary>
    /// Unity's part at start-up: the scene builders, and the boot scene with the persistent managers and the menu UI,
    /// each object created inactive, its fields set as the scene file would set them, then activated so that the
    /// Awake methods run in the order in which they read each other.
    /// </summary>
    public static class Boot
    {
        /// <summary>
        /// These are the names the builders below are registered under; the level window also uses
        /// them as scene codes.
        /// </summary>
        public const string BootSceneName = "boot";
        public const string EmptySceneName = "realEmpty";
        public const string MapName = "level1";
        /// <summary>
        /// Composed at compile time, so with MapName "level1" the new-game entrance code is
        /// "level1-start".
        /// </summary>
        public const string NewGameEntrance = MapName + "-start";

        /// <summary>The root of the boot scene's persistent objects (kept by ManagerLoader).</summary>
        public static GameObject Root { get; private set; }

        /// <summary>Inactive holder of the prefabs: its children are active themselves, so their copies are.</summary>
        public static GameObject Prefabs { get; private set; }

        /// <summary>
        /// Maps each scene name to the method that fills the scene. The empty scene's builder adds
        /// nothing, so loading it leaves only objects kept by DontDestroyOnLoad. Mods.Register runs
        /// after the built-in scenes are registered.
        /// </summary>
        public static void RegisterAll()
        {
            SceneManager.RegisterBuilder(BootSceneName, BuildBootScene);
            SceneManager.RegisterBuilder(EmptySceneName, () => { });
            SceneManager.RegisterBuilder(MapName, Levels.Level1);
            SceneManager.RegisterBuilder(Levels.Map2Name, Levels.Level2);
            Mods.Register();
        }

        /// <summary>Loads the boot scene through SceneManager and runs its first frame (Awake, then Start).</summary>
        public static void BootScene()
        {
            // LoadScene runs the boot builder; the frame that follows is what runs Awake and Start
            // on the freshly activated objects.
            SceneManager.LoadScene(BootSceneName);
            Engine.Frame();
        }

        /// <summary>
        /// A placeholder clip one second long: 44100 samples at 44100 Hz, one channel, not
        /// streamed. Its name is the only thing that tells clips apart.
        /// </summary>
        public static AudioClip Clip(string name) => AudioClip.Create(name, 44100, 1, 44100, false);

        public static CamShakerBase Shaker(string name)
        {
            // Camera shakers are ScriptableObjects, so they are created with CreateInstance rather
            // than new; the name is the only setting given.
            CamShakerBase shaker = ScriptableObject.CreateInstance<CamShakerBase>();
            shaker.name = name;
            return shaker;
        }

        public static Sprite EmptySprite(string name)
        {
            // A 1×1 texture used whole, with the pivot at the bottom-left corner (normalized 0,0);
            // the sprite is only a named slot, not real art.
            Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
            sprite.name = name;
            return sprite;
        }

        /// <summary>The campaign that the game ships: its new game starts at <see cref="NewGameEntrance"/>.</summary>
        public static Campaign FirstCampaign()
        {
            Campaign campaign = ScriptableObject.CreateInstance<Campaign>();
            campaign.name = "Campaign1";
            campaign.campaignImage = EmptySprite("campaign1");
            campaign.campaignNameE = "Campaign 1";
            campaign.campaignNameC = "战役 1";
            campaign.campaignDescribeE = "The first campaign.";
            campaign.campaignDescribeC = "第一个战役。";
            // Identifies this campaign; it is the only one in GameManager.campaigns.
            campaign.campaignId = 1;
            campaign.newGameEnrtanCode = NewGameEntrance;
            // One mission and one speaking character, the guide, whose three face sprites are
            // separate placeholders.
            campaign.missions = new List<Mission> { Levels.FirstMission() };
            campaign.Characters = new List<Character>
            {
                new Character { NameE = "Guide", NameC = "向导", DefFace = EmptySprite("guideFace"), FaceType1 = EmptySprite("guideFace1"), FaceType2 = EmptySprite("guideFace2") }
            };
            return campaign;
        }

        public static void BuildBootScene()
        {
            // Created before the root because several builders below parent templates under
            // Prefabs.transform. DontDestroyOnLoad keeps those templates alive across scene loads,
            // and the inactive parent keeps their components from running.
            Prefabs = new GameObject("Prefabs");
            Prefabs.SetActive(false);
            UnityEngine.Object.DontDestroyOnLoad(Prefabs);

            // The root stays inactive until every component beneath it has its fields set, so
            // AddComponent on its descendants defers their Awake until the root is activated.
            Root = new GameObject("Managers");
            Root.SetActive(false);
            Root.AddComponent<ManagerLoader>();

            Settings settings = Child("Settings", Root.transform).AddComponent<Settings>();
            // One patch flag, set to false; the character detail list starts empty, and the chosen
            // character code is "player1".
            settings.patches = new List<bool> { false };
            settings.characterDetailSetting = new List<bool>();
            settings.characterCode = "player1";

            Child("XmlSerializeDeserialize", Root.transform).AddComponent<XmlSerializeDeserialize>();

            GameObject gm = Child("GameManager", Root.transform);
            GameManager gameManager = gm.AddComponent<GameManager>();
            // Campaign, map list, sounds, shakers and character and agent lists are all filled
            // before activation, since Awake may read them.
            gameManager.campaigns = new List<Campaign> { FirstCampaign() };
            gameManager.defMapIcon = EmptySprite("defMapIcon");
            // Two maps, each built with the arguments false and an empty string, and given a
            // sprite named after its scene.
            gameManager.mapsOfThisGame = new List<Map> { new Map(MapName, false, "", EmptySprite(MapName)), new Map(Levels.Map2Name, false, "", EmptySprite(Levels.Map2Name)) };
            gameManager.seimSound = Clip("seim");
            gameManager.pullOutSound = Clip("pullOut");
            gameManager.hostSound = Clip("host");
            gameManager.aimSound = Clip("aim");
            gameManager.drySound = Clip("dry");
            gameManager.sightSound = Clip("sight");
            // The voice AudioSource sits on the GameManager's own GameObject.
            gameManager.voiceSet = gm.AddComponent<AudioSource>();
            // Holds a single player; index 0 is the character that Gear and Enemies set up after
            // activation.
            gameManager.characters = new List<GameObject> { Humanoid.Player() };
            // Each fire-shake level, 0 to 3, gets a list holding one named shaker.
            gameManager.fireCamShakersLevel0 = new List<CamShakerBase> { Shaker("FireShake0") };
            gameManager.fireCamShakersLevel1 = new List<CamShakerBase> { Shaker("FireShake1") };
            gameManager.fireCamShakersLevel2 = new List<CamShakerBase> { Shaker("FireShake2") };
            gameManager.fireCamShakersLevel3 = new List<CamShakerBase> { Shaker("FireShake3") };
            gameManager.allAiAgents = new List<GameObject> { Enemies.Soldier() };

            Child("SteamScript", Root.transform).AddComponent<SteamScript>();
            // Main UI is built before the player slot; both sit under the inactive root, so
            // neither runs Awake yet.
            BuildMainUI(Root.transform);
            BuildPlayerSlot(Root.transform);

            Child("AudioManager", Root.transform).AddComponent<AudioManager>();
            // objList is appended to before ItemPrefabDictionary's Awake has run, so it must be
            // non-null straight after AddComponent. The car spot and the mine are its only
            // entries.
            Child("ItemPrefabDictionary", Root.transform).AddComponent<ItemPrefabDictionary>().objList.AddRange(new[] { Levels.CarSpot(), Props.Mine() });

            // Activation runs the deferred Awake calls for everything under the root in one go.
            Root.SetActive(true);
            // These steps need the activated hierarchy: the player menu's pauseMenu is looked up
            // through PlayerSlot.Instance, and the first character is equipped and made
            // targetable.
            Gear.RegisterItems();
            Gear.BuildPlayerMenu().pauseMenu = PlayerSlot.Instance.GetComponentInChildren<PauseMenu>();
            Gear.AddTo(gameManager.characters[0]);
            Enemies.Targetable(gameManager.characters[0]);
        }

        static void BuildMainUI(Transform parent)
        {
            // MainUI's canvas also carries a CanvasGroup, an AudioSource and a LineRenderer
            // alongside the MainUI component.
            GameObject canvas = Ui("MainUI", parent, typeof(Canvas), typeof(CanvasGroup), typeof(AudioSource), typeof(LineRenderer));
            MainUI ui = canvas.AddComponent<MainUI>();
            // Fills every public instance field of type AudioClip on MainUI with a placeholder
            // named after the field, so a new clip field gets a value without an edit here.
            // Properties and non-public fields are not touched.
            foreach (FieldInfo f in typeof(MainUI).GetFields(BindingFlags.Instance | BindingFlags.Public))
                if (f.FieldType == typeof(AudioClip)) f.SetValue(ui, Clip(f.Name));

            GameObject background = Ui("Background", canvas.transform, typeof(CanvasGroup), typeof(Image));
            ui.backgroud = background.GetComponent<CanvasGroup>();

            GameObject menu = Ui("Menu", canvas.transform);
            ui.version = Label("Version", menu.transform, "");
            ui.tagPlane = Ui("Campaigns", menu.transform).transform;
            // The save-tag template lives under Prefabs, not under the menu, so it is never shown
            // itself.
            ui.tagPrefab = SaveTagPrefab();
            // The Mods label also gets a Bilingual component holding its English and Chinese text.
            Bilingual modsLabel = Label("ModsLabel", menu.transform, "Mods").gameObject.AddComponent<Bilingual>();
            modsLabel.English = "Mods";
            modsLabel.Chinese = "模组";
            // Counters start at "+0" until MainUI writes real counts.
            ui.modnum = Label("ModNum", menu.transform, "+0");
            Label("CampaignsLabel", menu.transform, "Campaigns");
            ui.campnum = Label("CampNum", menu.transform, "+0");
            ui.diffcultname = Label("DifficultyName", menu.transform, "");
            ui.diffcultImg = Ui("DifficultyImage", menu.transform, typeof(Image)).GetComponent<Image>();
            ui.soeasyColor = Color.green;
            // Same RGBA values as Unity's Color.yellow: the easy difficulty sits between green and
            // red.
            ui.easyColor = new Color(1f, 0.92f, 0.016f, 1f);
            ui.normalColor = Color.red;
            ui.eng = ToggleWithLabel("English", menu.transform, "English");
            // The English toggle passes its new bool straight to ChangeLang.
            ui.eng.onValueChanged.AddListener(ui.ChangeLang);

            // In-game HUD parts go on a second canvas under the root, separate from the menu
            // canvas.
            GameObject play = Ui("PlayUI", parent, typeof(Canvas));
            GameObject hud = Ui("Hud", play.transform, typeof(CanvasGroup));
            ui.hudGroup = hud.GetComponent<CanvasGroup>();
            ui.statusBar = BuildStatusBar(hud.transform);
            ui.miniMap = BuildMiniMap(hud.transform);
            ui.HitGrop = Ui("HitRing", hud.transform, typeof(CanvasGroup), typeof(Image)).GetComponent<CanvasGroup>();
            ui.HitColor = Color.red;
            ui.NoHitColor = Color.white;
            ui.HitCamShakers = new List<CamShakerBase> { Shaker("HitShake") };
            ui.noHitGrop = Ui("NoHit", hud.transform, typeof(CanvasGroup), typeof(Image)).GetComponent<CanvasGroup>();
            ui.KillCrop = Ui("KillReward", hud.transform, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
            // Kill-reward and save-tip groups start fully transparent (alpha 0).
            ui.KillCrop.alpha = 0;
            ui.killrewardText = Label("KillRewardText", ui.KillCrop.transform, "");
            ui.saveCrop = Ui("SaveTip", hud.transform, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
            ui.saveCrop.alpha = 0;
            ui.levelIdText = Label("LevelId", ui.saveCrop.transform, "");
            ui.charaterIdText = Label("CharacterId", ui.saveCrop.transform, "");

            // The load tip (slider, map name, icon) sits on the menu canvas.
            ui.loadTip = Ui("LoadTip", canvas.transform);
            ui.loadSlider = Ui("LoadSlider", ui.loadTip.transform, typeof(Slider)).GetComponent<Slider>();
            ui.mapname = Label("MapName", ui.loadTip.transform, "");
            ui.mapicon = Ui("MapIcon", ui.loadTip.transform, typeof(Image)).GetComponent<Image>();
            ui.pasTip = Label("PauseTip", canvas.transform, "Slow").gameObject;

            GameObject tip = Ui("FollowTip", canvas.transform, typeof(Image));
            ui.followTip = Label("FollowTipText", tip.transform, "");
            // The follow tip is deactivated only after its text child exists, so the whole subtree
            // starts hidden.
            tip.SetActive(false);

            ui.BgmAudioSource = Child("Bgm", canvas.transform).AddComponent<AudioSource>();
            ui.itemPt = Child("ItemPoint", canvas.transform).transform;
            ui.renderCamera = Child("RenderCamera", canvas.transform).AddComponent<Camera>();
            // The item viewer's camera renders into a 256×256 texture with a 16-bit depth buffer;
            // the RawImage below is the display surface, and both the light and the viewer start
            // inactive.
            ui.renderCamera.targetTexture = new RenderTexture(256, 256, 16);
            ui.renderLight = Child("RenderLight", canvas.transform).AddComponent<Light>();
            ui.renderLight.gameObject.SetActive(false);
            ui.veiwerImage = Ui("ItemViewer", play.transform, typeof(RawImage)).GetComponent<RawImage>();
            ui.veiwerImage.gameObject.SetActive(false);

            // The ending used when the player goes down, created as a ScriptableObject with
            // English and Chinese name and text.
            ui.hunmanDown = ScriptableObject.CreateInstance<PlotEnding>();
            ui.hunmanDown.name = "HumanDown";
            ui.hunmanDown.endingNameE = "Down";
            ui.hunmanDown.endingNameC = "倒下";
            ui.hunmanDown.endingTextE = "You are down.";
            ui.hunmanDown.endingTextC = "你倒下了。";

            // The dialogue window goes on the play canvas; the other windows sit on the menu
            // canvas.
            ui.dialogueWindow = BuildDialogueWindow(play.transform);
            // The new-game window is a bare WindowBase with only a title, with no builder of its
            // own.
            ui.newGame = Window<WindowBase>("NewGameWindow", canvas.transform, "New game");
            ui.summarWindow = BuildSummarWindow(canvas.transform);
            ui.settingWindow = BuildSettingWindow(canvas.transform);
            ui.achievementWindow = BuildAchievementWindow(canvas.transform);
            ui.modWindow = BuildModWindow(canvas.transform);
            // The level window is kept in a local because only the Levels button below refers to
            // it.
            LevelWindow levelWindow = BuildLevelWindow(canvas.transform);

            // Buttons come after the windows because each listener is a method bound to an
            // existing window instance.
            MakeButton("SettingsButton", menu.transform, "Settings", ui.settingWindow.WindowShow);
            MakeButton("AchievementsButton", menu.transform, "Achievements", ui.achievementWindow.WindowShow);
            MakeButton("ModsButton", menu.transform, "Mods", ui.modWindow.WindowShow);
            MakeButton("LevelsButton", menu.transform, "Levels", levelWindow.WindowShow);
            MakeButton("BackToMenuButton", menu.transform, "Main menu", ui.BackToMainMuen);
            // The lambda looks up the GameManager singleton at click time, not while the scene is
            // being built.
            MakeButton("QuitButton", menu.transform, "Quit", () => GenSingleton<GameManager>.Instance.EndGame());
        }

        static StatusBar BuildStatusBar(Transform parent)
        {
            GameObject go = Ui("StatusBar", parent);
            StatusBar bar = go.AddComponent<StatusBar>();
            // The alarm widgets sit directly on the bar; the duel health text and slider are
            // children of duelPad.
            bar.alarmRatio = Label("AlarmRatio", go.transform, "0");
            bar.alarmSlider = Ui("AlarmSlider", go.transform, typeof(Slider)).GetComponent<Slider>();
            bar.alarmImage = Ui("AlarmImage", go.transform, typeof(Image)).GetComponent<Image>();
            bar.alarmIndicator = Ui("AlarmIndicator", go.transform, typeof(Image)).GetComponent<Image>();
            bar.alarmColor = Color.red;
            bar.alarmIcon = EmptySprite("alarmIcon");
            bar.stalkIcon = EmptySprite("stalkIcon");
            bar.duelPad = Ui("DuelPad", go.transform);
            bar.healthText = Label("DuelHealth", bar.duelPad.transform, "");
            bar.healthSlider = Ui("DuelHealthSlider", bar.duelPad.transform, typeof(Slider)).GetComponent<Slider>();
            return bar;
        }

        static MiniMap BuildMiniMap(Transform parent)
        {
            GameObject go = Ui("MiniMap", parent);
            MiniMap map = go.AddComponent<MiniMap>();
            map.mapRoot = Ui("MapRoot", go.transform).transform;
            map.mapImage = Ui("MapImage", map.mapRoot, typeof(Image)).GetComponent<Image>();
            // The mission tag is a template under Prefabs with a "Phase" label child; the minimap
            // receives the template's Image.
            GameObject tag = Ui("MissionTag", Prefabs.transform, typeof(Image));
            Label("Phase", tag.transform, "");
            map.missionTagPrefab = tag.GetComponent<Image>();
            return map;
        }

        static SaveTag SaveTagPrefab()
        {
            // A template for one campaign save entry. Continue and New game get null actions, so
            // MakeButton adds no listener to them.
            GameObject go = Ui("SaveTag", Prefabs.transform);
            SaveTag tag = go.AddComponent<SaveTag>();
            tag.campaignImage = Ui("Image", go.transform, typeof(Image)).GetComponent<Image>();
            tag.campaignNameText = Label("Name", go.transform, "");
            tag.campaignDescriptionText = Label("Description", go.transform, "");
            tag.savedPosText = Label("Position", go.transform, "");
            tag.saveDateText = Label("Date", go.transform, "");
            tag.continueButton = MakeButton("Continue", go.transform, "Continue", null);
            tag.newGameButton = MakeButton("NewGame", go.transform, "New game", null);
            return tag;
        }

        static DialogueWindow BuildDialogueWindow(Transform parent)
        {
            GameObject go = Ui("DialogueWindow", parent);
            DialogueWindow window = go.AddComponent<DialogueWindow>();
            window.DefSE = Clip("dialogue");
            window.pit1 = Ui("Pit1", go.transform).transform;
            window.pit2 = Ui("Pit2", go.transform).transform;
            // The dialogue box hangs under pit1 and starts at alpha 0; name, line and face are its
            // children.
            GameObject box = Ui("DialogueBox", window.pit1, typeof(CanvasGroup));
            window.canvasGroup = box.GetComponent<CanvasGroup>();
            window.canvasGroup.alpha = 0;
            window.Name = Label("Name", box.transform, "");
            window.Line = Label("Line", box.transform, "");
            window.Face = Ui("Face", box.transform, typeof(Image)).GetComponent<Image>();
            window.logSequence = ScriptableObject.CreateInstance<DialogueSequence>();
            window.logSequence.name = "Log";
            // The log sequence starts with one default DialogueLine.
            window.logSequence.dialogueSequence = new List<DialogueLine> { new DialogueLine() };
            return window;
        }

        static SummarWindow BuildSummarWindow(Transform parent)
        {
            SummarWindow window = Window<SummarWindow>("SummarWindow", parent, "Summary");
            window.ResultName = Label("ResultName", window.transform, "");
            window.ResultText = Label("ResultText", window.transform, "");
            window.image = Ui("Image", window.transform, typeof(Image)).GetComponent<Image>();
            // Close is wired to this window's WindowClose.
            MakeButton("CloseSummary", window.transform, "Close", window.WindowClose);
            return window;
        }

        static SettingWindow BuildSettingWindow(Transform parent)
        {
            SettingWindow window = Window<SettingWindow>("SettingWindow", parent, "Settings");
            Transform t = window.transform;

            // A profile holding colour grading, a vignette at intensity 0.3 and motion blur,
            // assigned to a volume under the settings window.
            PostProcessProfile profile = ScriptableObject.CreateInstance<PostProcessProfile>();
            profile.settings.Add(ScriptableObject.CreateInstance<ColorGrading>());
            Vignette vignette = ScriptableObject.CreateInstance<Vignette>();
            vignette.intensity.value = 0.3f;
            profile.settings.Add(vignette);
            profile.settings.Add(ScriptableObject.CreateInstance<MotionBlur>());
            window.PPVolume = Child("PostProcessVolume", t).AddComponent<PostProcessVolume>();
            window.PPVolume.profile = profile;

            // Resolution gets no options here, so its list starts empty; quality and difficulty
            // get three options each, indices 0 to 2 in the order given.
            window.resoultionDropdown = MakeDropdown("Resolution", t);
            window.resoultionDropdown.onValueChanged.AddListener(window.SetResolution);
            window.qualityDropdown = MakeDropdown("Quality", t, "Low", "Medium", "High");
            window.qualityDropdown.onValueChanged.AddListener(window.SetQuality);
            window.diffcultyDropdown = MakeDropdown("Difficulty", t, "Arcade", "Easy", "Normal");
            window.diffcultyDropdown.onValueChanged.AddListener(window.SetDiffculty);
            // One tip label per difficulty index, 0 to 2, matching the dropdown's order.
            window.diffculty0tip = Label("Difficulty0Tip", t, "Arcade: enemies forget you fast, you take a quarter of the damage.").gameObject;
            window.diffculty1tip = Label("Difficulty1Tip", t, "Easy: you take half of the damage.").gameObject;
            window.diffculty2tip = Label("Difficulty2Tip", t, "Normal: everyone takes full damage.").gameObject;

            window.motionBlurToggle = ToggleWithLabel("MotionBlur", t, "Motion blur");
            window.motionBlurToggle.onValueChanged.AddListener(window.MotionBlur);
            window.windowModeToggle = ToggleWithLabel("WindowMode", t, "Window mode");
            window.windowModeToggle.onValueChanged.AddListener(window.WindowMode);

            // Colour sliders span -100 to 100, sensitivity sliders 0 to 100, and each reports
            // changes to its own window method.
            window.TemperatureSlider = SliderWithLabel("Temperature", t, -100, 100, window.TemperatureChange);
            window.ContrastSlider = SliderWithLabel("Contrast", t, -100, 100, window.ContrastChange);
            window.SaturationSlider = SliderWithLabel("Saturation", t, -100, 100, window.SaturationChange);
            window.SensitivitySlider = SliderWithLabel("Sensitivity", t, 0, 100, window.SensityChange);
            window.ZoomInSensitivitySlider = SliderWithLabel("ZoomInSensitivity", t, 0, 100, window.ZoomInSensityChange);

            window.audioMixer = new AudioMixer { name = "Mixer" };
            // All five volume sliders span -80 to 0.
            window.maSlider = SliderWithLabel("MasterVolume", t, -80, 0, window.MasterVolumeChange);
            window.bgmSlider = SliderWithLabel("BgmVolume", t, -80, 0, window.BgmVolumeChange);
            window.enrSlider = SliderWithLabel("EnvironmentVolume", t, -80, 0, window.EnvironmentVolumeChange);
            window.seSlider = SliderWithLabel("SoundEffectVolume", t, -80, 0, window.SoundEffectVolumeChange);
            window.fsSlider = SliderWithLabel("FootStepVolume", t, -80, 0, window.FootStepVolumeChange);

            GameObject keys = Ui("KeyBindList", t, typeof(CanvasGroup));
            window.KeyBindList = keys.GetComponent<CanvasGroup>();
            // KeyId is the action's position in this array: Fire1 gets 0, Jump 8, NightVision 16.
            // Reordering or inserting entries changes which id every later row carries.
            string[] actions = { "Fire1", "Fire2", "Sight", "Reload", "Use", "Pause", "Light", "Inventory", "Jump", "Crouch", "Sprint", "WalkRun", "SwitchGun", "SwitchSide", "Throw", "Selector", "NightVision" };
            for (int i = 0; i < actions.Length; i++)
            {
                GameObject row = Ui("Key" + actions[i], keys.transform, typeof(Image));
                KeyBindButton button = row.AddComponent<KeyBindButton>();
                button.KeyId = i;
                button.text = Label("Key", row.transform, "");
                Label("Action", row.transform, actions[i]);
            }
            // Bound keys are shown in Color.yellow's values, conflicts in red.
            window.KeyBindColor = new Color(1f, 0.92f, 0.016f, 1f);
            window.KeyConflictColor = Color.red;

            MakeButton("SaveSettings", t, "Save", window.SaveValues);
            MakeButton("CloseSettings", t, "Close", window.WindowClose);
            return window;
        }

        static AchievementWindow BuildAchievementWindow(Transform parent)
        {
            AchievementWindow window = Window<AchievementWindow>("AchievementWindow", parent, "Achievements");
            window.achievementSetColor = Color.green;
            window.achievementDisableColor = new Color(0.5f, 0.5f, 0.5f, 1f);
            window.achievementDis = Label("AchievementDescription", window.transform, "N/A");
            window.achievementList = Ui("AchievementList", window.transform).transform;
            // A single achievement entry with id 0. Its badge is an empty object under Prefabs,
            // and its text label starts empty.
            GameObject go = Ui("Achievement0", window.achievementList, typeof(Image));
            AchievementButton button = go.AddComponent<AchievementButton>();
            button.achievementId = 0;
            button.AchievementNameE = "First steps";
            button.AchievementNameC = "第一步";
            button.AchievementDisE = "Defeat the boss.";
            button.AchievementDisC = "击败头目。";
            button.steamApiCode = "ACH_FIRST_STEPS";
            button.badge = Child("FirstStepsBadge", Prefabs.transform);
            button.text = Label("Name", go.transform, "");
            MakeButton("CloseAchievements", window.transform, "Close", window.WindowClose);
            return window;
        }

        /// <summary>Level select: an entrance per map, shown by plot progress; a click selects one and Start loads its scene.</summary>
        static LevelWindow BuildLevelWindow(Transform parent)
        {
            LevelWindow window = Window<LevelWindow>("LevelWindow", parent, "Levels");
            window.LevelColor = Color.white;
            window.SeletLevelColor = Color.green;
            window.WinBgm = Clip("win");
            window.LoseBgm = Clip("lose");
            window.LevelDescribeText = Label("LevelDescription", window.transform, "");
            window.Levelimage = Ui("LevelImage", window.transform, typeof(Image)).GetComponent<Image>();
            // Each row holds scene code, display name and description; GetLength(0) is 2, so two
            // entrances are made.
            string[,] levels = { { MapName, "Level 1", "The town and its car." }, { Levels.Map2Name, "Level 2", "The boss's yard." } };
            for (int i = 0; i < levels.GetLength(0); i++)
            {
                // Entrance objects are named after their scene code, such as
                // "LevelEntrance-level1", and each keeps a reference back to the window.
                LevelEntrance entrance = Ui("LevelEntrance-" + levels[i, 0], window.transform, typeof(Image)).AddComponent<LevelEntrance>();
                entrance.levelWindow = window;
                entrance.TextBox = Label("Name", entrance.transform, "");
                entrance.SceneCode = levels[i, 0];
                entrance.LevelName = levels[i, 1];
                entrance.LevelDescribe = levels[i, 2];
                entrance.LevelImage = EmptySprite(levels[i, 0]);
            }
            // The Start button is created inactive and calls OnpeLevel when pressed.
            window.StartButtton = MakeButton("StartLevel", window.transform, "Start", window.OnpeLevel).gameObject;
            window.StartButtton.SetActive(false);
            MakeButton("CloseLevels", window.transform, "Close", window.WindowClose);
            return window;
        }

        static ModWindow BuildModWindow(Transform parent)
        {
            ModWindow window = Window<ModWindow>("ModWindow", parent, "Mods");
            Transform t = window.transform;
            // Four mod tag slots, sharing one missing-icon sprite.
            window.modTags = new ModTag[4];
            Sprite missing = EmptySprite("missingIcon");
            for (int i = 0; i < window.modTags.Length; i++)
            {
                GameObject go = Ui("ModTag" + i, t);
                ModTag tag = go.AddComponent<ModTag>();
                tag.missingIcon = missing;
                tag.image = Ui("Image", go.transform, typeof(Image)).GetComponent<Image>();
                window.modTags[i] = tag;
            }
            window.swapTip = Child("SwapTip", t).AddComponent<MeshRenderer>();
            // Every bit set except the usable layer's. With UsableLayer 8, 1 << 8 is 256 and the
            // mask is ~256, so only layer 8 is excluded.
            window.layerMask = ~(1 << Humanoid.UsableLayer);
            // Three named materials for the swap, delete and move states.
            window.inSawap = new Material { name = "inSwap" };
            window.inDelet = new Material { name = "inDelete" };
            window.inMove = new Material { name = "inMove" };
            string[] types = { "Items", "Agents", "Objects", "Maps" };
            for (int i = 0; i < types.Length; i++)
            {
                // The copy is needed because a for loop's variable is shared by all iterations.
                // Capturing i directly would make every button call ChangeType(4), the value after
                // the loop ends.
                int type = i;
                MakeButton("Mod" + types[i], t, types[i], () => window.ChangeType(type));
            }
            MakeButton("ModMove", t, "Move", window.MoveMode);
            MakeButton("ModDelete", t, "Delete", window.DeletMode);
            MakeButton("ModSave", t, "Save", window.Save);
            MakeButton("ModTime", t, "Time", window.TimeChang);
            MakeButton("ModPreviousPage", t, "<", window.PerPage);
            MakeButton("ModNextPage", t, ">", window.NextPage);
            MakeButton("CloseMods", t, "Close", window.WindowClose);
            return window;
        }

        static void BuildPlayerSlot(Transform parent)
        {
            GameObject go = Child("PlayerSlot", parent);
            PlayerSlot slot = go.AddComponent<PlayerSlot>();

            // Camera rig: its props and defaultProps are set through Fields.Set with field names
            // as strings, which the compiler does not check against the types.
            GameObject rig = Child("ThirdPersonCamera", go.transform);
            ThirdPersonCamera tps = rig.AddComponent<ThirdPersonCamera>();
            ThirdPersonCamProps props = ScriptableObject.CreateInstance<ThirdPersonCamProps>();
            props.name = "DefaultThirdPersonCamProps";
            // Up, mid and down offsets all share x 0.5, while height rises from 1.5 to 1.8 and
            // distance grows from -1.8 to -3.
            Fields.Set(props, "thirdPersonOffsetUp", new Vector3(0.5f, 1.5f, -1.8f));
            Fields.Set(props, "thirdPersonOffsetMid", new Vector3(0.5f, 1.6f, -2.5f));
            Fields.Set(props, "thirdPersonOffsetDown", new Vector3(0.5f, 1.8f, -3f));
            Fields.Set(tps, "defaultProps", props);
            GameObject camera = Child("MainCamera", rig.transform);
            // The MainCamera tag is what Camera.main looks for.
            camera.tag = "MainCamera";
            tps.Cam = camera.AddComponent<Camera>();
            // Night vision and the audio listener start disabled.
            camera.AddComponent<DeferredNightVisionEffect>().enabled = false;
            AudioListener listener = camera.AddComponent<AudioListener>();
            listener.enabled = false;
            slot.tpsCamera = tps;

            slot.hud = BuildInGameHud(go.transform);
            slot.moveRefer = Child("MoveReference", go.transform).transform;
            slot.uiCamera = Child("UICamera", go.transform).AddComponent<Camera>();

            // A separate canvas for the pause menu, tips, item tab and character window.
            GameObject canvas = Ui("PlayerCanvas", go.transform, typeof(Canvas));
            PauseMenu pause = Ui("PauseMenu", canvas.transform, typeof(CanvasGroup)).AddComponent<PauseMenu>();
            pause.blackScreen = pause.GetComponent<CanvasGroup>();
            // The black screen starts transparent and does not block clicks.
            pause.blackScreen.alpha = 0;
            pause.blackScreen.blocksRaycasts = false;
            // The tip generator is given the slot's UI camera.
            slot.tipGenerator = BuildTipGenerator(canvas.transform, slot.uiCamera);
            slot.itemTabBack = Ui("ItemTabBack", canvas.transform, typeof(Image)).GetComponent<Image>();
            slot.itemTabLogo = Ui("ItemTabLogo", canvas.transform, typeof(Image)).GetComponent<Image>();
            slot.characterWindow = BuildCharacterWindow(canvas.transform);
        }

        static ScreenSpaceWorldTipGenerator BuildTipGenerator(Transform parent, Camera uiCamera)
        {
            GameObject go = Ui("TipGenerator", parent);
            // Deactivated before its component is added, so it stays inactive even after the root
            // is activated and its Awake waits until it is switched on.
            go.SetActive(false);
            ScreenSpaceWorldTipGenerator tips = go.AddComponent<ScreenSpaceWorldTipGenerator>();
            // One icon template under Prefabs serves as both the tip icon and the enemy icon.
            GameObject icon = Ui("TipIconPrefab", Prefabs.transform);
            Ui("TipIcon", icon.transform, typeof(Image));
            Fields.Set(tips, "tipIconPrefab", icon);
            Fields.Set(tips, "EnemyIconPrefab", icon);
            Fields.Set(tips, "tipTextPrefab", Label("TipText", Prefabs.transform, "").gameObject);
            Fields.Set(tips, "interconTip", EmptySprite("interconTip"));
            Fields.Set(tips, "itemTip", EmptySprite("itemTip"));
            Fields.Set(tips, "uiCamera", uiCamera);
            return tips;
        }

        /// <summary>Character selection: a tag per playable character, its description, and OK to spawn it.</summary>
        static CharacterWindows BuildCharacterWindow(Transform parent)
        {
            GameObject go = Ui("CharacterWindow", parent, typeof(CanvasGroup));
            CharacterWindows window = go.AddComponent<CharacterWindows>();
            window.canvasGroup = go.GetComponent<CanvasGroup>();
            // The character window starts hidden, non-interactive and passing clicks through.
            window.canvasGroup.alpha = 0;
            window.canvasGroup.interactable = false;
            window.canvasGroup.blocksRaycasts = false;
            window.SeletColor = Color.green;
            window.GearColor = Color.white;
            window.GearNameText = Label("CharacterName", go.transform, "");
            window.GearDescribeText = Label("CharacterDescription", go.transform, "");
            window.AbilityDescribeText = Label("AbilityDescription", go.transform, "");
            window.charactersLsit = Ui("Characters", go.transform).transform;
            window.charactersDetailLsit = Ui("Details", go.transform).transform;

            // Character tag and detail tag are templates under Prefabs that the window copies; the
            // detail tag's toggle image is its own background Image.
            GameObject gear = Ui("CharacterTag", Prefabs.transform, typeof(Image));
            gear.AddComponent<GearTag>().image = Ui("Icon", gear.transform, typeof(Image)).GetComponent<Image>();
            window.gearTagPerfab = gear;
            GameObject detail = Ui("DetailTag", Prefabs.transform, typeof(Image));
            DetaiTag detailTag = detail.AddComponent<DetaiTag>();
            detailTag.nameText = Label("Name", detail.transform, "");
            detailTag.toggleImage = detail.GetComponent<Image>();
            window.detaiPerfab = detail;

            MakeButton("CharacterOk", go.transform, "OK", window.OkButtno);
            window.colseButton = MakeButton("CharacterClose", go.transform, "Close", window.TempClose).gameObject;
            // The show button is parented to the canvas, not the hidden window, so it can reopen
            // the window; it starts inactive.
            window.showButton = MakeButton("CharacterShow", parent, "Characters", () => window.ShowWindow(true)).gameObject;
            window.showButton.SetActive(false);
            return window;
        }

        static InGameHud BuildInGameHud(Transform parent)
        {
            GameObject go = Ui("InGameHud", parent);
            InGameHud hud = go.AddComponent<InGameHud>();
            // On-foot, car, weapon and throwable panels each group their own widgets; the car
            // panel starts inactive.
            hud.onFootPanel = Ui("OnFoot", go.transform);
            hud.healthBar = Ui("HealthBar", hud.onFootPanel.transform, typeof(Slider)).GetComponent<Slider>();
            hud.healthText = Label("Health", hud.onFootPanel.transform, "");
            hud.energyBar = Ui("EnergyBar", hud.onFootPanel.transform, typeof(Slider)).GetComponent<Slider>();
            hud.carPanel = Ui("Car", go.transform);
            hud.carHealthBar = Ui("CarHealthBar", hud.carPanel.transform, typeof(Slider)).GetComponent<Slider>();
            hud.carHealthText = Label("CarHealth", hud.carPanel.transform, "");
            hud.speedBar = Ui("SpeedBar", hud.carPanel.transform, typeof(Slider)).GetComponent<Slider>();
            hud.speedText = Label("Speed", hud.carPanel.transform, "");
            hud.gearText = Label("Gear", hud.carPanel.transform, "");
            hud.carPanel.SetActive(false);
            hud.weaponPanel = Ui("Weapon", go.transform);
            hud.projectileImage = Ui("ProjectileImage", hud.weaponPanel.transform, typeof(Image)).GetComponent<Image>();
            hud.projectileNameText = Label("ProjectileName", hud.weaponPanel.transform, "");
            hud.projectileCountText = Label("ProjectileCount", hud.weaponPanel.transform, "");
            hud.projectileTotalText = Label("ProjectileTotal", hud.weaponPanel.transform, "");
            hud.singleFireIcon = Ui("SingleFire", hud.weaponPanel.transform, typeof(Image));
            hud.autoFireIcon = Ui("AutoFire", hud.weaponPanel.transform, typeof(Image));
            hud.throwablePanel = Ui("Throwable", go.transform);
            hud.throwableImage = Ui("ThrowableImage", hud.throwablePanel.transform, typeof(Image)).GetComponent<Image>();
            hud.throwableNameText = Label("ThrowableName", hud.throwablePanel.transform, "");
            hud.throwableCountText = Label("ThrowableCount", hud.throwablePanel.transform, "");
            // The weapon and throwable panels get their background Image after their children are
            // built.
            hud.weaponPanel.AddComponent<Image>();
            hud.throwablePanel.AddComponent<Image>();
            return hud;
        }

        // Scene building blocks: plain UI objects, as a scene file holds them.

        internal static GameObject Child(string name, Transform parent, Vector3 localPosition = default)
        {
            // SetParent with false keeps the new object's local values instead of preserving world
            // position, so localPosition is relative to the parent; the default is zero.
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            go.transform.localPosition = localPosition;
            return go;
        }

        internal static GameObject Ui(string name, Transform parent, params Type[] components)
        {
            // RectTransform is listed first so the GameObject is created with a RectTransform in
            // place of a plain Transform; the other types follow in the given order.
            var types = new List<Type> { typeof(RectTransform) };
            types.AddRange(components);
            var go = new GameObject(name, types.ToArray());
            go.transform.SetParent(parent, false);
            return go;
        }

        static Text Label(string name, Transform parent, string text)
        {
            // Every text widget is a Text component on its own RectTransform object.
            Text label = Ui(name, parent, typeof(Text)).GetComponent<Text>();
            label.text = text;
            return label;
        }

        /// <summary>
        /// A button is an Image plus Button with a child label; a null onClick leaves it with no
        /// listener.
        /// </summary>
        static Button MakeButton(string name, Transform parent, string label, UnityAction onClick)
        {
            Button button = Ui(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
            Label("Label", button.transform, label);
            if (onClick != null) button.onClick.AddListener(onClick);
            return button;
        }

        static Toggle ToggleWithLabel(string name, Transform parent, string label)
        {
            Toggle toggle = Ui(name, parent, typeof(Image), typeof(Toggle)).GetComponent<Toggle>();
            Label("Label", toggle.transform, label);
            return toggle;
        }

        /// <summary>
        /// The slider's label shows the object name itself, such as "MasterVolume", not a separate
        /// caption.
        /// </summary>
        static Slider SliderWithLabel(string name, Transform parent, float min, float max, UnityAction<float> onChange)
        {
            Slider slider = Ui(name, parent, typeof(Slider)).GetComponent<Slider>();
            slider.minValue = min;
            slider.maxValue = max;
            Label("Label", slider.transform, name);
            slider.onValueChanged.AddListener(onChange);
            return slider;
        }

        /// <summary>
        /// The caption label is assigned before options are added, so RefreshShownValue can write
        /// the selected option into it; with no options the caption stays empty.
        /// </summary>
        static Dropdown MakeDropdown(string name, Transform parent, params string[] options)
        {
            Dropdown dropdown = Ui(name, parent, typeof(Image), typeof(Dropdown)).GetComponent<Dropdown>();
            dropdown.captionText = Label("Label", dropdown.transform, "");
            dropdown.AddOptions(new List<string>(options));
            dropdown.RefreshShownValue();
            return dropdown;
        }

        /// <summary>A window starts closed: its CanvasGroup hides it and lets the pointer through.</summary>
        static T Window<T>(string name, Transform parent, string title) where T : WindowBase
        {
            // The window component is added last, after its CanvasGroup and title exist.
            GameObject go = Ui(name, parent, typeof(CanvasGroup), typeof(Image));
            CanvasGroup group = go.GetComponent<CanvasGroup>();
            group.alpha = 0;
            group.interactable = false;
            group.blocksRaycasts = false;
            Label("Title", go.transform, title);
            return go.AddComponent<T>();
        }
    }
}
