/*
 * Runs the campaign level through the TestGame helpers. StartLevel enters it from the main menu's
 * save tag, and the tests move the player with PlayerSlot.MovePlayer, set input keys and axes, and
 * move game time on. They then check the level-end summary, the car that takes the player's place,
 * enemy fire, the mini map tags and the dialogue window. GetInCar, Drive and Stop are steps
 * chained by the car tests, and each test ends with TestGame.NoErrors.
 */
using System;
using System.IO;
using System.Linq;
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Controls;
using Assets.IntenseTPS.Scripts.Level;
using Assets.IntenseTPS.Scripts.UI;
using Assets.IntenseTPS.Scripts.Vehicles;
using Run;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>Starting a campaign's level from the main menu, and what the level offers: its end, the car, the dialogue.</summary>
    public class LevelTests
    {
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void SaveTagButtonStartsTheCampaignLevelWithThePlayerAtItsEntrance(bool newGame)
        {
            // Both values of newGame are run; each must load the map scene, link its LevelManager
            // to the main UI and finish loading.
            Transform player = TestGame.StartLevel(newGame);

            Assert.Equal(Boot.MapName, SceneManager.GetActiveScene().name);
            LevelManager level = UnityEngine.Object.FindObjectOfType<LevelManager>();
            Assert.Same(level, MainUI.Instance.levelManager);
            Assert.False(GameManager.mapLoading);
            Assert.NotNull(player);
            // The player must stand within 0.1 of the first entrance's spawn point. The car spot
            // object must be found in GameManager's dictionary under its own ID.
            Assert.True(Vector3.Distance(level.mapEntrance[0].spawnPoint.position, player.position) < 0.1f, "player at " + player.position);
            Assert.Equal(Levels.CarSpotID, GameManager.GetObjFromDictionary(Levels.CarSpotID)?.levelObjectId);
            TestGame.NoErrors();
        }

        [Fact]
        public void ReachingTheLevelEndShowsTheSummaryAndGoesBackToTheMenu()
        {
            TestGame.StartLevel();
            // English is set so that the summary shows the result name checked below.
            GameManager.english = true;
            PlayerSlot.Instance.MovePlayer(Levels.EndPosition, Quaternion.identity);
            // Three seconds let the end position take effect and the summary appear.
            Engine.Seconds(3);

            Assert.Equal("Escaped", MainUI.Instance.summarWindow.ResultName.text);
            Assert.True(GameManager.mainMuen);
            TestGame.NoErrors();
        }

        [Fact]
        public void AHuntLevelsEnderHidesTheStatusBarAndShowsTheSummary()
        {
            TestGame.Boot();
            GameManager.english = true;
            HuntLevelManager hunt = new GameObject("HuntLevel").AddComponent<HuntLevelManager>();
            hunt.GameOver(MainUI.Instance.hunmanDown, true);
            Engine.Seconds(3);

            Assert.False(MainUI.Instance.statusBar.gameObject.activeSelf);
            Assert.Equal("Down", MainUI.Instance.summarWindow.ResultName.text);
            TestGame.NoErrors();
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TheLastEnemyOfAWaveDownShowsTheClearUiAlsoWhenTheFirstDownIsTheVip(bool vip)
        {
            TestGame.Boot();
            EnemyCounter counter = new GameObject("EnemyCounter").AddComponent<EnemyCounter>();
            // The counter places its UI under screenSpaceCanvas. After one enemy is added and
            // downed, the canvas must hold only a clone of ClearUi, whether or not that enemy is
            // the VIP.
            counter.screenSpaceCanvas = (RectTransform)new GameObject("Canvas", typeof(RectTransform)).transform;
            counter.Figure = new GameObject("Figure", typeof(RectTransform), typeof(UnityEngine.UI.Image));
            counter.ClearUi = new GameObject("Clear");
            counter.AddEnemy(1);
            counter.EnemyDown(vip);
            Engine.Frame();

            Assert.Equal(new[] { "Clear(Clone)" }, counter.screenSpaceCanvas.Cast<Transform>().Select(t => t.name));
            TestGame.NoErrors();
        }

        /// <summary>Walks the player up to the car's spot and presses Use: the car replaces the player.</summary>
        static CarManager GetInCar()
        {
            // The player stands 0.6 units short of the car spot along z. Half a second passes
            // before Use, and two seconds cover the change, after which playerTransform is the
            // car.
            PlayerSlot.Instance.MovePlayer(Levels.CarSpotPosition - new Vector3(0, 0, 0.6f), Quaternion.identity);
            Engine.Seconds(0.5f);
            TestGame.Tap(DefinedControls.Use);
            Engine.Seconds(2);
            return PlayerSlot.playerTransform.GetComponent<CarManager>();
        }

        /// <summary>Full throttle for two seconds.</summary>
        static void Drive()
        {
            Input.SetAxis(DefinedControls.Vertical, 1);
            Engine.Seconds(2);
        }

        /// <summary>The brake for a second, then it rolls on slower than the car may be left at.</summary>
        static void Stop()
        {
            Input.SetAxis(DefinedControls.Vertical, -1);
            Engine.Seconds(1);
            Input.SetAxis(DefinedControls.Vertical, 0);
            Engine.Seconds(1);
        }

        [Fact]
        public void UseKeyGetsIntoTheCarWhichDrivesAndReportsItsSpeed()
        {
            Transform player = TestGame.StartLevel();
            CarManager car = GetInCar();
            Assert.NotNull(car);
            Assert.True(PlayerSlot.inCar);
            Vector3 start = car.transform.position;
            Drive();
            // Two seconds of full throttle must carry the car more than 5 units along +z and show
            // a nonzero speed on the HUD.
            Assert.True(car.transform.position.z > start.z + 5, "car at " + car.transform.position);
            Assert.True(PlayerSlot.Instance.hud.speedBar.value > 0);

            Stop();
            // After getting out, the same player transform is back in the slot and active. Moving
            // it 10 units aside and finding the camera within 4 units shows the camera follows the
            // player again.
            TestGame.Tap(DefinedControls.Use);
            Engine.Seconds(2);
            Assert.False(PlayerSlot.inCar);
            Assert.Same(player, PlayerSlot.playerTransform);
            Assert.True(player.gameObject.activeSelf);
            PlayerSlot.Instance.MovePlayer(player.position + new Vector3(10, 0, 0), Quaternion.identity);
            Engine.Seconds(1);
            Assert.True(Vector3.Distance(PlayerSlot.Instance.tpsCamera.transform.position, player.position) < 4, "camera at " + PlayerSlot.Instance.tpsCamera.transform.position);
            TestGame.NoErrors();
        }

        [Theory]
        [InlineData(true, false)]
        [InlineData(false, true)]
        public void CarKeepsThePlayerInWhileFastOrWithItsExitBlocked(bool fast, bool blocked)
        {
            TestGame.StartLevel();
            CarManager car = GetInCar();
            if (blocked)
            {
                // A wall half a unit in front of the first exit point blocks that way out.
                Transform exit = car.GetComponent<CarManagerInputModder>().offCarPoint[0];
                new GameObject("Wall", typeof(BoxCollider)).transform.position = exit.position + exit.forward * 0.5f;
            }
            // The fast case drives at full throttle and the blocked case stands still, so each
            // case has only one reason for the car to keep the player.
            Input.SetAxis(DefinedControls.Vertical, fast ? 1 : 0);
            Engine.Seconds(2);
            TestGame.Tap(DefinedControls.Use);
            Engine.Seconds(2);

            Assert.True(PlayerSlot.inCar);
            Assert.Same(car.transform, PlayerSlot.playerTransform);
            TestGame.NoErrors();
        }

        [Fact]
        public void QuittingWhileDrivingLeavesTheCarWhereItStoppedForTheNextStart()
        {
            TestGame.StartLevel();
            CarManager car = GetInCar();
            Drive();
            Stop();
            Vector3 stopped = car.transform.position;
            // EndGame must end in a quit request. After TestGame.Restart, Continue loads the save,
            // and the car spot object must lie within 0.1 of where the car stopped.
            GenSingleton<GameManager>.Instance.EndGame();
            Engine.Seconds(2);
            Assert.True(Application.quitRequested);

            TestGame.Restart();
            PointerHost.Click(UnityEngine.Object.FindObjectOfType<SaveTag>().continueButton.gameObject);
            Engine.Seconds(3);
            LevelObject spot = UnityEngine.Object.FindObjectsOfType<LevelObject>().Single(o => o.levelObjectId == Levels.CarSpotID);
            Assert.True(Vector3.Distance(stopped, spot.transform.position) < 0.1f, "car spot at " + spot.transform.position + ", car stopped at " + stopped);
            TestGame.NoErrors();
        }

        [Fact]
        public void GoingBackToTheMenuWhileDrivingLeavesNoCharacterBehind()
        {
            TestGame.StartLevel();
            GetInCar();
            // Going back to the menu while in the car must remove every CharacterManager under
            // PlayerSlot, inactive ones included, and clear the save file name.
            GameManager.BackToMainMuen();
            Engine.Seconds(3);

            Assert.Empty(PlayerSlot.Instance.GetComponentsInChildren<CharacterManager>(true));
            Assert.Equal("", PlayerSlot._saveFileName);
            TestGame.NoErrors();
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TheSoldiersFireDownsThePlayerOnFootOrInTheCarAndEndsTheLevelWithTheSummary(bool inCar)
        {
            TestGame.StartLevel();
            GameManager.english = true;
            if (inCar)
                GetInCar();
            // The player, or the car when inCar is set, is put 30 units along z from the soldiers'
            // position.
            PlayerSlot.Instance.MovePlayer(Levels.EnemyPosition + new Vector3(0, 0, 30), Quaternion.identity);
            // In the car, the health checked is the car's own, held by CarManagerInputModder.
            AgentHealth health = inCar ? PlayerSlot.playerTransform.GetComponent<CarManagerInputModder>().health : PlayerSlot.playerTransform.GetComponent<AgentHealth>();
            // Steps one second at a time until the summary shows Down, for at most 120 seconds.
            for (float t = 0; t < 120 && MainUI.Instance.summarWindow.ResultName.text != "Down"; t++)
                Engine.Seconds(1);

            Assert.True(health.IsDead, "health " + health.health);
            Assert.Equal("Down", MainUI.Instance.summarWindow.ResultName.text);
            TestGame.NoErrors();
        }

        [Fact]
        public void DialogueQueuesOneSequenceWhileAnImportantOneCutsIn()
        {
            TestGame.Boot();
            GameManager.english = true;
            DialogueWindow window = MainUI.Instance.dialogueWindow;
            // Four sequences are sent back to back. The important one must show at once under
            // pit2, and after it the window must show Queued under pit1, so First and Dropped are
            // not shown again.
            window.ShowLine(Line("First"));
            window.ShowLine(Line("Dropped"));
            window.ShowLine(Line("Queued"));
            window.ShowLine(Line("Important", true));

            Assert.Equal("Important", window.Line.text);
            Assert.Same(window.pit2, window.canvasGroup.transform.parent);
            // Each wait is 3 s plus delaytimer for each character of the line, plus 0.2 s of
            // margin. "Important" has 9 characters and "Queued" has 6.
            Engine.Seconds(3 + 9 * window.delaytimer + 0.2f);
            Assert.Equal("Queued", window.Line.text);
            Assert.Same(window.pit1, window.canvasGroup.transform.parent);
            Engine.Seconds(3 + 6 * window.delaytimer + 0.2f);
            // No line is left after Queued, so the window ends fully transparent.
            Assert.Equal(0, window.canvasGroup.alpha);
            TestGame.NoErrors();
        }

        static DialogueSequence Line(string text, bool important = false)
        {
            DialogueSequence sequence = ScriptableObject.CreateInstance<DialogueSequence>();
            sequence.important = important;
            // The same text goes in both language fields, so the shown line does not depend on
            // GameManager.english.
            sequence.dialogueSequence = new System.Collections.Generic.List<DialogueLine> { new DialogueLine { Eline = text, Cline = text } };
            return sequence;
        }

        [Fact]
        public void SignTriggerShowsTheDialogueLinesOneAfterAnother()
        {
            TestGame.StartLevel();
            GameManager.english = true;
            DialogueWindow window = MainUI.Instance.dialogueWindow;
            // The first mini map tag starts at the car spot. Its world x and z become the tag's x
            // and y at twice the scale.
            Transform tag = MainUI.Instance.miniMap.mapImage.transform.GetChild(0);
            Assert.Equal(new Vector3(Levels.CarSpotPosition.x, Levels.CarSpotPosition.z, 0) * 2, tag.localPosition);
            // Reaching the sign shows the first line, with no hidden parent group. It also moves
            // the first map tag, now labelled with the next goal, to the level end.
            PlayerSlot.Instance.MovePlayer(Levels.SignPosition, Quaternion.identity);
            Engine.Frames(3);

            Assert.Equal(1, window.canvasGroup.alpha);
            Assert.DoesNotContain(window.Line.GetComponentsInParent<CanvasGroup>(), g => g.alpha <= 0);
            Assert.Equal("The car is yours.", window.Line.text);
            Assert.Equal("Guide:", window.Name.text);
            tag = MainUI.Instance.miniMap.mapImage.transform.GetChild(0);
            Assert.Equal("Leave the town", tag.GetComponentInChildren<UnityEngine.UI.Text>().text);
            Assert.Equal(new Vector3(Levels.EndPosition.x, Levels.EndPosition.z, 0) * 2, tag.localPosition);
            Assert.DoesNotContain(tag.GetComponentsInParent<CanvasGroup>(), g => g.alpha <= 0);
            // "The car is yours." has 17 characters, so the first line lasts 3 s plus 17
            // delaytimer steps before the second appears.
            Engine.Seconds(3 + 17 * window.delaytimer + 0.2f);
            Assert.Equal("Drive it away.", window.Line.text);
            // After the second line, six seconds are enough for the window to end fully
            // transparent.
            Engine.Seconds(6);
            Assert.Equal(0, window.canvasGroup.alpha);
            TestGame.NoErrors();
        }
    }
}
