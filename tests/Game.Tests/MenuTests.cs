/*
 * Drives the booted game through main-menu clicks and key presses, and checks what the windows,
 * settings, save tags, mods folder, workshop commands and save files show before and after a
 * restart. Each test starts from TestGame.Boot, Fresh, StartLevel or Player, acts through
 * PointerHost and the Input helper, and lets simulated frames or seconds pass through Engine. Most
 * tests end by checking TestGame.NoErrors. Files written under the streaming-assets mods and
 * upload folders take effect only at the next TestGame.Restart, so those tests write their files
 * first and restart afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons;
using Assets.IntenseTPS.Scripts.Controls;
using Assets.IntenseTPS.Scripts.Inventory.PlayerMenu.ItemMenuTab;
using Assets.IntenseTPS.Scripts.Level;
using Assets.IntenseTPS.Scripts.Other;
using Assets.IntenseTPS.Scripts.UI;
using IngameDebugConsole;
using Steamworks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>The main menu's windows, the settings, mods and the workshop, and saving.</summary>
    public class MenuTests
    {
        /// <summary>
        /// Folder the game scans at start for map bundles (.estage), same-named PNG icons and
        /// weapon-position XML files, as the mod tests below rely on.
        /// </summary>
        static readonly string Mods = Path.Combine(Application.streamingAssetsPath, "mods");
        /// <summary>
        /// Source folder for the workshop_create and workshop_update console commands; the workshop
        /// test deletes it when it is done.
        /// </summary>
        static readonly string Upload = Path.Combine(Application.streamingAssetsPath, "upload");
        /// <summary>
        /// Folder of inventory save files named &lt;character&gt;.esave, which
        /// ItemMatrix.LoadGetInventorySaveData reads by character name.
        /// </summary>
        static readonly string CharacterData = Path.Combine(Application.streamingAssetsPath, "characters_datas");
        /// <summary>
        /// Creates the folder first, because File.WriteAllText fails when the directory is missing.
        /// An existing file of that name is overwritten, and the default empty text gives a
        /// zero-length file, which is enough for a map bundle the game registers by file name.
        /// </summary>
        static void Write(string folder, string name, string text = "")
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, name), text);
        }

        /// <summary>The header of a PNG image of the given size.</summary>
        static void WritePng(string folder, string name, int width, int height)
        {
            // Fixed leading bytes, then the size fields; the mod test expects WritePng(Mods,
            // "desert.png", 4, 2) to become a sprite whose texture is 4 wide.
            var bytes = new List<byte> { 137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R' };
            // BitConverter uses the host's byte order, so on a little-endian host Reverse puts the
            // most significant byte first: width 4 is written as 00 00 00 04.
            bytes.AddRange(BitConverter.GetBytes(width).Reverse());
            bytes.AddRange(BitConverter.GetBytes(height).Reverse());
            bytes.AddRange(new byte[] { 8, 6, 0, 0, 0, 0, 0, 0, 0 });
            // Write is called only to create the folder; WriteAllBytes then replaces the empty
            // file with the header bytes.
            Write(folder, name);
            File.WriteAllBytes(Path.Combine(folder, name), bytes.ToArray());
        }

        /// <summary>
        /// Fails with the object's name when PointerHost finds nothing under it to click, then lets
        /// 1.1 s of game time pass before the caller asserts on the result.
        /// </summary>
        static void Click(string name)
        {
            Assert.True(PointerHost.Click(name), name + " takes no click");
            Engine.Seconds(1.1f);
        }


        /// <summary>
        /// The bool result of TryGetSettings is ignored, so a profile without a color-grading
        /// effect yields null here, and the contrast checks then throw.
        /// </summary>
        static ColorGrading Grading(SettingWindow window)
        {
            window.PPVolume.profile.TryGetSettings(out ColorGrading grading);
            return grading;
        }

        /// <summary>
        /// Reads the label of the key-bind button named "Key" plus the action, for example KeyJump.
        /// It holds the bound key's name, or a text containing "conflict" after a clash.
        /// </summary>
        static string Key(string action) => GameObject.Find("Key" + action).GetComponent<KeyBindButton>().text.text;

        /// <summary>Clicks the jump action's key button in the settings window and presses the key.</summary>
        static void BindJumpTo(string key)
        {
            Click("KeyJump");
            // The key is held for one frame and then released, so one press follows the button
            // click; 0.6 s then pass before the caller reads the labels.
            Input.SetKey(key, true);
            Engine.Frame();
            Input.SetKey(key, false);
            Engine.Seconds(0.6f);
        }

        [Fact]
        public void BootShowsOneSaveTagPerCampaignWithItsPositionAndDate()
        {
            TestGame.Boot();
            SaveTag[] tags = Object.FindObjectsOfType<SaveTag>();

            // With one campaign and nothing saved, there is exactly one tag, and its position text
            // is that campaign's new-game entrance code.
            SaveTag tag = Assert.Single(tags);
            Assert.Equal(Run.Boot.FirstCampaign().newGameEnrtanCode, tag.savedPosText.text);
            Assert.NotEqual("", tag.saveDateText.text);
            Assert.Empty(TestGame.Errors);
        }

        [Theory]
        [InlineData("SettingsButton", "SettingWindow", "CloseSettings")]
        [InlineData("AchievementsButton", "AchievementWindow", "CloseAchievements")]
        [InlineData("ModsButton", "ModWindow", "CloseMods")]
        [InlineData("LevelsButton", "LevelWindow", "CloseLevels")]
        public void AMenuButtonOpensItsWindowAndItsCloseButtonClosesIt(string open, string windowName, string close)
        {
            TestGame.Boot();
            CanvasGroup window = GameObject.Find(windowName).GetComponent<WindowBase>().canvasGroup;
            // While the window is still closed, its close button must accept no click.
            Assert.False(PointerHost.Click(close));

            Click(open);
            // Open means full alpha with input and raycasts on; after the close click all three
            // must be off.
            Assert.True(window.alpha >= 1 && window.interactable && window.blocksRaycasts);
            Click(close);
            Assert.True(window.alpha <= 0 && !window.interactable && !window.blocksRaycasts);
            TestGame.NoErrors();
        }

        [Fact]
        public void TheLanguageToggleSwitchesTheGameAndItsLabelsAndIsKeptForTheNextStart()
        {
            TestGame.Boot();
            // A fresh boot is not in English, so the Mods label shows its Chinese text until the
            // English toggle is clicked.
            Assert.False(GameManager.english);
            Text label = GameObject.Find("ModsLabel").GetComponent<Text>();
            Assert.Equal("模组", label.text);

            Click("English");
            Assert.True(GameManager.english);
            Assert.Equal("Mods", label.text);

            // Restart reads the stored choice back, so the flag, the toggle and the label must all
            // come back English.
            TestGame.Restart();
            Assert.True(GameManager.english);
            Assert.True(MainUI.Instance.eng.isOn);
            Assert.Equal("Mods", GameObject.Find("ModsLabel").GetComponent<Text>().text);
            TestGame.NoErrors();
        }

        [Fact]
        public void ALockedAchievementCannotBeChosenAndAnUnlockedOneChosenIsKeptAtCharacterOkAndWornByThePlayer()
        {
            TestGame.Boot();
            Click("AchievementsButton");
            AchievementWindow window = MainUI.Instance.achievementWindow;
            Image badge = GameObject.Find("Achievement0").GetComponent<Image>();

            // A click on a locked badge leaves it in the disabled color. UnlockAchievement(0)
            // gives it the normal color, and a second click marks it chosen with
            // achievementSetColor.
            Click("Achievement0");
            Assert.Equal(window.achievementDisableColor, badge.color);
            window.UnlockAchievement(0);
            Assert.NotEqual(window.achievementDisableColor, badge.color);
            Click("Achievement0");
            Assert.Equal(window.achievementSetColor, badge.color);
            Click("CloseAchievements");
            Click("NewGame");
            Engine.Seconds(3);
            Click("CharacterOk");

            // The choice must outlast the new game and the character confirmation: the badge keeps
            // its chosen color and the player carries a FirstStepsBadge clone under BadgePoint.
            Transform player = TestGame.StartLevel(false, true);
            Assert.Equal(window.achievementSetColor, GameObject.Find("Achievement0").GetComponent<Image>().color);
            Assert.NotNull(player.Find("BadgePoint/FirstStepsBadge(Clone)"));
            TestGame.NoErrors();
        }

        [Fact]
        public void ALevelChosenInTheLevelWindowIsStartedAndTheFirstStartShowsTheSavedCharactersDetails()
        {
            TestGame.Boot();
            Click("LevelsButton");
            // The start button does not exist until a level entrance has been chosen; Find returns
            // null, which converts to false.
            Assert.False(GameObject.Find("StartLevel"));
            Click("LevelEntrance-" + Run.Levels.Map2Name);
            Assert.Equal("The boss's yard.", MainUI.Instance.GetComponentInChildren<LevelWindow>().LevelDescribeText.text);
            Click("StartLevel");
            Engine.Seconds(3);
            // On the level's first start the character window lists the details of the two saved
            // characters.
            Assert.Equal(2, PlayerSlot.Instance.characterWindow.charactersDetailLsit.childCount);
            Click("CharacterOk");
            Assert.Equal(Run.Levels.Map2Name, MainUI.Instance.levelManager.MapName);
            Assert.NotNull(PlayerSlot.playerTransform);
            TestGame.NoErrors();
        }

        [Fact]
        public void SettingsChangedInTheWindowAreAppliedSavedAndAppliedAgainAtTheNextStart()
        {
            TestGame.Boot();
            Click("SettingsButton");
            SettingWindow window = MainUI.Instance.settingWindow;
            // Each click or drag lands at that fraction of the control's width: 0.7 across
            // contrast gives 40, a drag to 0.75 on the master-volume slider gives -20, and 0.8
            // across sensitivity gives 0.8, as asserted below.
            Assert.True(PointerHost.Click(window.ContrastSlider.gameObject, new Vector2(0.7f, 0.5f)));
            Assert.True(PointerHost.Drag(window.maSlider.gameObject, window.maSlider.gameObject, new Vector2(0.75f, 0.5f)));
            Assert.True(PointerHost.Click(window.SensitivitySlider.gameObject, new Vector2(0.8f, 0.5f)));
            Click("Difficulty");
            // Item 2 of the difficulty dropdown sets difficulty 2, closes the list and shows
            // diffculty2tip; after the restart, overallDamageMuti is 2.5.
            Click("Item 2: Normal");
            Assert.Null(GameObject.Find("Dropdown List"));
            // One click must leave motion blur off, so it starts on.
            Click("MotionBlur");

            Assert.Equal(40, Grading(window).contrast.value, 3);
            Assert.True(window.audioMixer.GetFloat("masterVolume", out float volume) && volume == -20);
            Assert.Equal(0.8f, GameManager.mouseSensitivity, 3);
            Assert.Equal(2, GameManager.difficulty);
            Assert.True(window.diffculty2tip.activeSelf);
            window.PPVolume.profile.TryGetSettings(out MotionBlur blur);
            Assert.False(blur.enabled.value);

            // Only SaveSettings stores the values; Restart must then apply them again to the
            // profile, the audio mixer and the GameManager statics.
            Click("SaveSettings");
            TestGame.Restart();
            window = MainUI.Instance.settingWindow;
            Assert.Equal(40, Settings.Instance.contrast, 3);
            Assert.Equal(40, Grading(window).contrast.value, 3);
            Assert.True(window.audioMixer.GetFloat("masterVolume", out volume) && volume == -20);
            Assert.Equal(0.8f, GameManager.mouseSensitivity, 3);
            Assert.Equal(2, GameManager.difficulty);
            Assert.Equal(2.5f, GameManager.overallDamageMuti);
            Assert.False(window.motionBlurToggle.isOn);
            TestGame.NoErrors();
        }

        [Fact]
        public void ARebindToAKeyInUseMarksBothActionsAndOnlyASavedOneIsKeptForTheNextStart()
        {
            TestGame.Boot();
            Click("SettingsButton");
            // C is already the crouch key, so both buttons show a conflict.
            BindJumpTo("c");
            Assert.Contains("conflict", Key("Jump"));
            Assert.Contains("conflict", Key("Crouch"));
            // Binding jump to a free key clears both conflict marks.
            BindJumpTo("j");
            Assert.Equal("j", Key("Jump"));
            Assert.Equal("c", Key("Crouch"));
            Click("CloseSettings");
            // keyBinds[8] is the jump slot, and closing without saving keeps the stored space
            // binding.
            Assert.Equal("space", Settings.Instance.keyBinds[8]);

            Click("SettingsButton");
            BindJumpTo("j");
            Click("SaveSettings");
            // This bind comes after the save and is closed unsaved, so it is dropped and the
            // stored j stays.
            BindJumpTo("k");
            Click("CloseSettings");
            Assert.Equal("j", Settings.Instance.keyBinds[8]);
            TestGame.Restart();
            // A new UserInput loads the saved bindings into DefinedControls.
            new GameObject("Input").AddComponent<UserInput>();
            Assert.Equal("j", DefinedControls.Jump);
            TestGame.NoErrors();
        }

        [Fact]
        public void SavedSettingsOutsideTheWindowsRangesAreClampedAtStart()
        {
            TestGame.Fresh();
            // Contrast 500 is above the slider's maximum of 100 and index 7 lies outside the
            // resolution list, so start-up clamps contrast to 100 and sets the dropdown to 0.
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "setting.txt"), "{\"contrast\":500,\"resolutionIndex\":7}");
            TestGame.Restart();
            SettingWindow window = MainUI.Instance.settingWindow;
            Assert.Equal(100, window.ContrastSlider.value);
            Assert.Equal(100, Grading(window).contrast.value);
            Assert.Equal(0, window.resoultionDropdown.value);
            TestGame.NoErrors();
        }

        [Fact]
        public void AModFolderRegistersItsMapsAndWeaponPositionsAndTheMenuCountsAndListsThem()
        {
            // Fresh clears the saved state before files are written; the mods are read only at the
            // Restart below.
            TestGame.Fresh();
            Write(Mods, "desert.estage");
            // Desert gets a 4x2 icon, while swamp has none and so takes the game's default map
            // icon.
            WritePng(Mods, "desert.png", 4, 2);
            Write(Mods, "swamp.estage");
            var positions = new XmlSerializeDeserialize.WeaponPosDB();
            // A weapon-position XML must be a serialized WeaponPosDB; its entry for item 77 ends
            // up in RWeaponPosDb.
            positions.AllRangedWeaponPositionsForAllChars.Add(new XmlSerializeDeserialize.SingleRangedWeaponAllCharacterWeaponPositions(77));
            var xml = new StringWriter();
            new XmlSerializer(typeof(XmlSerializeDeserialize.WeaponPosDB)).Serialize(xml, positions);
            Write(Mods, "weapons.xml", xml.ToString());
            TestGame.Restart();

            GameManager game = GameManager.Instance;
            Map desert = game.mapsOfThisGame.Single(m => m.mapName == "desert");
            Assert.True(desert.mod);
            Assert.Equal(Path.Combine(Mods, "desert.estage"), desert.assetPath);
            Assert.Equal(4, desert.sprite.texture.width);
            Assert.Same(game.defMapIcon, game.mapsOfThisGame.Single(m => m.mapName == "swamp").sprite);
            Assert.Contains(XmlSerializeDeserialize.RWeaponPosDb.AllRangedWeaponPositionsForAllChars, p => p.WeaponItemID == 77);
            // modnum counts the two mod maps, and campnum shows +0 because no mod campaign exists.
            Assert.Equal("+2", MainUI.Instance.modnum.text);
            Assert.Equal("+0", MainUI.Instance.campnum.text);

            Click("ModsButton");
            Click("ModMaps");
            ModTag[] tags = MainUI.Instance.modWindow.modTags;
            // The map list shows both built-in maps beside the two mod maps; they are sorted by
            // name here only for the comparison.
            Assert.Equal(new[] { "desert", Run.Boot.MapName, Run.Levels.Map2Name, "swamp" }, tags.Where(t => t.gameObject.activeSelf).Select(t => t.tiptext).OrderBy(n => n));
            Assert.Same(desert.sprite, tags.Single(t => t.tiptext == "desert").image.sprite);
            TestGame.NoErrors();
        }

        [Fact]
        public void AnXmlInAModFolderThatIsNoWeaponPositionFileIsReportedAndTheModsMapsStayRegistered()
        {
            TestGame.Fresh();
            Write(Mods, "desert.estage");
            // An XML that is not a WeaponPosDB gives exactly one reported error naming the file,
            // and the maps are still loaded.
            Write(Mods, "notes.xml", "<notes>not weapon positions</notes>");
            TestGame.Restart();

            Assert.Contains("notes", Assert.Single(TestGame.Errors));
            Assert.Contains(GameManager.Instance.mapsOfThisGame, m => m.mapName == "desert");
        }

        [Fact]
        public void AnAimPoseSavedWhileAimingKeepsEachElbowHintAndAnAimTypeTheDataLackedAndSavesWithNoDataYet()
        {
            // The shipped positions file is read first and written back in finally, because saving
            // rewrites it.
            string file = Path.Combine(Application.streamingAssetsPath, "ranged_weapon_positions.xml"), shipped = File.ReadAllText(file);
            try
            {
                var driver = TestGame.Player(true).GetComponentInChildren<RangedWeaponDriver>();
                var gun = driver.GetComponent<RangedWeapon>();
                // Aiming sets gun.CurrentAimType, which the saved fixer is keyed by.
                TestGame.Tap(DefinedControls.Sight);
                Engine.Seconds(1);
                Assert.True(gun.IsAiming);
                driver.RWeaponCharBones.LeftElbowHintFixerUp.localPosition = new Vector3(1, 0, 0);
                driver.RWeaponCharBones.LeftElbowHintFixerFw.localPosition = new Vector3(2, 0, 0);
                driver.RWeaponCharBones.LeftElbowHintFixerDown.localPosition = new Vector3(3, 0, 0);
                // Removing the user's fixer for this aim type forces the save to add a new one,
                // filled from the three elbow-hint bones.
                driver.UserWeaponPosData.AimPosFixers.RemoveAll(f => f.AimType == gun.CurrentAimType);

                Assert.True(XmlSerializeDeserialize.SavePositionedRangedWeaponData(driver, gun));
                var fixer = XmlSerializeDeserialize.GetRangedWeaponPositionsForSingleCharacter(XmlSerializeDeserialize.RWeaponPosDb, gun.PosDataID,
                    driver.AgentWeaponProps.AgentWeaponUserName).GetAimPosFixer(gun.CurrentAimType);
                Assert.NotNull(fixer);
                Assert.Equal(new Vector3(1, 0, 0), fixer.AimUpLeftElbowHintPos);
                Assert.Equal(new Vector3(2, 0, 0), fixer.AimFwLeftElbowHintPos);
                Assert.Equal(new Vector3(3, 0, 0), fixer.AimDownLeftElbowHintPos);

                // With no user data at all, saving must still return true.
                driver.UserWeaponPosData = null;
                Assert.True(XmlSerializeDeserialize.SavePositionedRangedWeaponData(driver, gun));
                TestGame.NoErrors();
            }
            finally
            {
                File.WriteAllText(file, shipped);
            }
        }

        [Fact]
        public void WorkshopUpdateReplacesTheContentOfACreatedItemAndTheNextStartLoadsIt()
        {
            var submitted = new List<string>();
            // Success is reported in the log, and the item id is the rest of the line after the
            // 18-character prefix "Submit item ok,id:".
            Action<string, LogType> log = (text, type) => { if (text.StartsWith("Submit item ok,id:")) submitted.Add(text.Substring(18)); };
            Debug.logged += log;
            try
            {
                TestGame.Boot();
                SteamAPI.Init();
                Write(Upload, "desert.estage");
                DebugLogConsole.ExecuteCommand("workshop_create");
                // Three frames let the create command finish and log its id.
                Engine.Frames(3);
                string id = Assert.Single(submitted);

                // The upload folder now holds snow instead of desert; updating the same id must
                // replace the item's content.
                File.Delete(Path.Combine(Upload, "desert.estage"));
                Write(Upload, "snow.estage");
                WritePng(Upload, "snow.png", 8, 8);
                DebugLogConsole.ExecuteCommand("workshop_update " + id);
                Engine.Frames(3);
                // The update logs the same id again rather than a new one.
                Assert.Equal(new[] { id, id }, submitted);
                Directory.Delete(Upload, true);
            }
            finally
            {
                Debug.logged -= log;
            }

            SteamAPI.Init();
            // After the restart the desert map is gone, and snow, with its 8x8 icon, is the only
            // mod map.
            TestGame.Restart();
            List<Map> maps = GameManager.Instance.mapsOfThisGame;
            Assert.DoesNotContain(maps, m => m.mapName == "desert");
            Map snow = maps.Single(m => m.mapName == "snow");
            Assert.True(snow.mod);
            Assert.Equal(8, snow.sprite.texture.height);
            Assert.Equal("+1", MainUI.Instance.modnum.text);
            TestGame.NoErrors();
        }

        [Fact]
        public void ASavedPositionAndMissionProgressAreShownAndReadAtTheNextStart()
        {
            TestGame.Boot();
            // The position code, mission progress (entry 3 set to 2) and the level position are
            // written. After the restart the tag shows the code and entry 3 reads back 2.
            XmlSerializeDeserialize.SavePosCode(Run.Boot.MapName + "-gate");
            XmlSerializeDeserialize.SaveMatchingMissionDataToFile(3, 2);
            XmlSerializeDeserialize.SaveLevelPosToFile();

            TestGame.Restart();
            Engine.Frame();
            SaveTag tag = Assert.Single(Object.FindObjectsOfType<SaveTag>());
            Assert.Equal(Run.Boot.MapName + "-gate", tag.savedPosText.text);
            Assert.Equal(2, XmlSerializeDeserialize.GetMatchingMissionData(1, Run.Boot.NewGameEntrance, false).missionProgress[3]);
            TestGame.NoErrors();
        }

        [Fact]
        public void QuittingInALevelSavesItsObjectsAndThePlayersHealthAndContinuingLoadsThem()
        {
            // Health 60 and a moved level object are set before EndGame, which saves them and
            // requests a quit 1.2 s later.
            TestGame.StartLevel().GetComponent<AgentHealth>().health = 60;
            Object.FindObjectOfType<LevelObject>().transform.position = new Vector3(3, 0, 9);
            GameManager.Instance.EndGame();
            Engine.Seconds(1.2f);
            Assert.True(Application.quitRequested);
            TestGame.NoErrors();

            // StartLevel(false, true) continues from the save, so the saved health and position
            // must come back.
            Assert.Equal(60, TestGame.StartLevel(false, true).GetComponent<AgentHealth>().health);
            Assert.True(new Vector3(3, 0, 9) == Object.FindObjectOfType<LevelObject>().transform.position);
            TestGame.NoErrors();
        }

        [Fact]
        public void AContinuedLevelWhoseSaveNamesAnUnknownLevelObjectSaysSoAndStarts()
        {
            TestGame.StartLevel();
            GameManager.Instance.EndGame();
            Engine.Seconds(1.2f);
            string data = Path.Combine(Application.streamingAssetsPath, "level_data.xml");
            // The saved object id 1 is replaced by 99, so the continued level meets an id that no
            // object has.
            File.WriteAllText(data, File.ReadAllText(data).Replace("<levelObjectId>1</levelObjectId>", "<levelObjectId>99</levelObjectId>"));
            var logs = new List<string>();
            Action<string, LogType> log = (text, type) => logs.Add(text);
            UnityEngine.Debug.logged += log;
            try
            {
                Assert.NotNull(TestGame.StartLevel(false, true));
            }
            finally
            {
                UnityEngine.Debug.logged -= log;
            }
            // The unknown id is only logged, the level still starts, and no object with CarSpotID
            // is present.
            Assert.Contains("level obj Not Found with this id: 99", logs);
            Assert.DoesNotContain(Object.FindObjectsOfType<LevelObject>(), o => o.levelObjectId == Run.Levels.CarSpotID);
            TestGame.NoErrors();
        }

        [Fact]
        public void AnInventorySaveFileHoldingATypeFromOutsideTheGameIsRefused()
        {
            TestGame.Boot();
            // The file holds a BinaryFormatter ArrayList, a type that is not one of the game's
            // own, and loading it must throw SerializationException instead of returning data.
            using (FileStream file = File.Create(Path.Combine(CharacterData, "tester.esave")))
                new BinaryFormatter().Serialize(file, new System.Collections.ArrayList());

            Assert.Throws<SerializationException>(() => ItemMatrix.LoadGetInventorySaveData("tester"));
        }
    }
}
