/*
 * Checks shared gameplay parts in a booted game. Damage through AgentHealth and DamageReceiver is
 * scaled by difficulty and flashes the player's hit overlay. Muted, god and dead agents lose no
 * health. A destroyed singleton is found again. Settings are saved to file and read back,
 * including an older file. A Steam achievement persists across SteamAPI.Init calls. Agent and
 * Shoot build a bare agent and hit it with one body bullet. The asserts read DealDamage's result
 * as 0 for no effect, 1 for a hit and 2 for a kill.
 */
using System.IO;
using Assets.IntenseTPS.Scripts.Audio;
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Controls;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class CommonTests
    {
        static AgentHealth Agent(string name, bool player)
        {
            AgentHealth health = new GameObject(name).AddComponent<AgentHealth>();
            health.Player = player;
            return health;
        }

        /// <summary>
        /// The shot comes from the origin, flying +z, and lands at the target's own position.
        /// </summary>
        static int Shoot(AgentHealth target, float damage) =>
            target.DealDamage(Vector3.zero, target.transform, 1, damage, DamageDealType.BulletToBody, Vector3.forward, target.transform.position, 0);

        [Theory]
        [InlineData(0, 90f, 80f)]
        [InlineData(2, 60f, 50f)]
        public void PlayerAndAiDamageFollowTheDifficultyAndTheKillIsReported(int difficulty, float playerLeft, float aiLeft)
        {
            TestGame.Boot();
            GameManager.SetDifficulty(difficulty);
            AgentHealth player = Agent("Player", true);
            MainUI.Instance.StartPlayerUi(player.transform);
            AgentHealth ai = Agent("Enemy", false);
            DamageReceiver head = new GameObject("Head").AddComponent<DamageReceiver>();
            head.transform.SetParent(ai.transform);
            head._agentHealth = ai;
            head.damageMultiplier = 2;

            // 40 damage leaves the player at 90 on difficulty 0 (10 taken) and at 60 on difficulty
            // 2 (40 taken), from the 100 a fresh agent starts with.
            Assert.Equal(1, Shoot(player, 40));
            Assert.Equal(playerLeft, player.Health);
            Assert.Equal(1, MainUI.Instance.HitGrop.alpha);
            Assert.Equal(MainUI.Instance.HitColor, MainUI.Instance.HitGrop.GetComponent<Image>().color);

            // The head's multiplier of 2 doubles 10 to 20. That leaves the AI at 80 on difficulty
            // 0 and at 50 on difficulty 2 (50 taken, 2.5 times as much).
            Assert.Equal(1, head.DealDamage(Vector3.zero, 10, 0, DamageDealType.BulletToBody, Vector3.forward, Vector3.zero, 0));
            Assert.Equal(aiLeft, ai.Health);
            Assert.Equal(2, Shoot(ai, 1000));
            Assert.True(ai.IsDead);
            Assert.Equal(0, ai.Health);
            // A further hit on a dead agent has no effect and returns 0.
            Assert.Equal(0, Shoot(ai, 10));
            Assert.Empty(TestGame.Errors);
        }

        [Fact]
        public void MutedGodAndDeadAgentsLoseNoHealth()
        {
            TestGame.Boot();
            AgentHealth muted = Agent("Muted", false);
            muted.Muted = true;
            int events = 0;
            muted.OnDamageDealed += (a, b, c, d, e, f, g, h) => events++;
            // A muted agent ignores both bullet and simple damage and raises no damage event.
            Assert.Equal(0, Shoot(muted, 50));
            Assert.Equal(0, muted.SimpleDamage(50));
            Assert.Equal(100, muted.Health);
            Assert.Equal(0, events);

            AgentHealth god = Agent("Player", true);
            MainUI.Instance.StartPlayerUi(god.transform);
            god.Isgod = true;
            // God mode still counts the shot as a hit but keeps full health and shows the no-hit
            // colour.
            Assert.Equal(1, Shoot(god, 50));
            Assert.Equal(100, god.Health);
            Assert.Equal(MainUI.Instance.NoHitColor, MainUI.Instance.HitGrop.GetComponent<Image>().color);

            AgentHealth dead = Agent("Dead", false);
            Assert.Equal(2, dead.SimpleDamage(100));
            // Healing a dead agent does not revive it, so the next damage still returns 0.
            dead.Heal(50, true);
            Assert.Equal(0, dead.SimpleDamage(10));
            Assert.Equal(0, dead.Health);
            Assert.Empty(TestGame.Errors);
        }

        [Fact]
        public void ASingletonDestroyedInPlayIsFoundAnewByItsInstance()
        {
            TestGame.Boot();
            // Destroy takes effect at the end of the frame, so Instance is read only after
            // Engine.Frame.
            UnityEngine.Object.Destroy(AudioManager.Instance.gameObject);
            Engine.Frame();
            Assert.True(AudioManager.Instance != null);
            Assert.Empty(TestGame.Errors);
        }

        [Fact]
        public void SettingsSurviveASaveAndANewStart()
        {
            TestGame.Boot();
            Settings settings = Settings.Instance;
            Assert.Equal(DefinedControls.defaultKeyBinds, settings.keyBinds);
            new GameObject("Input").AddComponent<UserInput>();
            // UserInput maps the key binds on creation, so Jump reads the default until a new
            // UserInput sees the changed binds.
            Assert.Equal("space", DefinedControls.Jump);

            settings.contrast = 12;
            settings.english = true;
            settings.difficultySetting = 2;
            // Index 8 holds Jump's bind, as the "j" read back at the end shows.
            settings.keyBinds[8] = "j";
            settings.patches[0] = true;
            settings.classExample.txt = "saved";
            settings.enumExample = Settings.EnumExample.Enum2;
            settings.SaveToFile();

            TestGame.Restart();
            settings = Settings.Instance;
            Assert.Equal(12, settings.contrast);
            Assert.True(settings.patches[0]);
            Assert.Equal("saved", settings.classExample.txt);
            Assert.Equal(Settings.EnumExample.Enum2, settings.enumExample);
            Assert.True(GameManager.english);
            // Difficulty 2, read back from the file, gives the 2.5 damage factor that the first
            // test's AI figures imply.
            Assert.Equal(2.5f, GameManager.overallDamageMuti);
            new GameObject("Input").AddComponent<UserInput>();
            Assert.Equal("j", DefinedControls.Jump);
            Assert.Empty(TestGame.Errors);
        }

        [Fact]
        public void AnOlderSettingsFileKeepsTheDefaultsOfWhatItLacks()
        {
            TestGame.Fresh();
            // The older file has only contrast and a field that Settings no longer has.
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "setting.txt"), "{\"contrast\":5,\"removedField\":1}");
            TestGame.Restart();
            Assert.Equal(5, Settings.Instance.contrast);
            // -28 is the default saturation, kept because the file lacks it.
            Assert.Equal(-28, Settings.Instance.saturation);
            Assert.Equal(DefinedControls.defaultKeyBinds, Settings.Instance.keyBinds);
            Assert.Empty(TestGame.Errors);
        }

        [Fact]
        public void AnUnlockedAchievementStaysUnlockedAfterSteamRestarts()
        {
            TestGame.Boot();
            SteamAPI.Init();
            MainUI.Instance.achievementWindow.UnlockAchievement(0);

            // A second Init must not reset the achievement unlocked after the first.
            SteamAPI.Init();
            SteamUserStats.GetAchievement("ACH_FIRST_STEPS", out bool achieved);
            Assert.True(achieved);
            Assert.Empty(TestGame.Errors);
        }
    }
}
