/*
 * Final floor (18): FinalBossLevelScript's doors, the walk to the doctor, the fight, the escape,
 * FinishCampaign's save and the ending screens; and the countdown running out.
 */
using System.Linq;
using System.Reflection;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Xunit;
using ZomLib;
using ZomLib.Level;
using ZomLib.Level.Props;
using ZomLib.Level.Scripts;
using ZomLib.Level.Scripts.EndGame;
using ZomLib.Monsters;
using ZomLib.Screens;

namespace ZomTests.Game
{
    [Collection("Game")]
    public class EndGameTests
    {
        private readonly GameFixture fixture;

        public EndGameTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>Loads a save on the given floor as Select Game does, and waits for its scene.</summary>
        internal static Scene LoadSave(GameFixture fixture, string name, int floor)
        {
            var save = new PlayerSaveData { SaveVersion = "1", CurrentFloor = floor, Seed = 77,
                Player = new Player { Stats = { PlayerChosenName = name, PlayerGivenName = "Fluffy", HasCompletedTutorial = true } } };
            return fixture.EnterFloor(save);
        }

        private FinalBossLevelScript EnterEscape(string name)
        {
            var scene = LoadSave(fixture, name, 18);
            var script = Assert.IsType<FinalBossLevelScript>(scene.LevelScript);
            var doors = scene.Map.PropList.OfType<BossDoor>().ToList();
            Assert.Equal(4, doors.Count);
            Assert.True(doors.All(d => d.IsLocked));
            Assert.DoesNotContain(scene.Map.PropList, p => p is Stair && ((Stair)p).stairType == Stair.StairType.Down);

            // Each door unlocks only after the one before it is opened.
            for (int i = 0; i < 3; i++)
            {
                Assert.True(fixture.FramesUntil(() => !doors[i].IsLocked, 3000));
                Assert.Equal("Boss Door - Unlocked", doors[i].Name);
                Assert.True(doors[i + 1].IsLocked);
                fixture.Frames(5);
                doors[i].Activate(scene.Player);
            }
            Assert.IsType<StateMoveToDoctor>(script.CurrentScriptState);
            Assert.False(scene.Player.CanAttack);

            // The player walks in from the third door to the doctor.
            scene.Player.Fixture.Body.Position = scene.Map.GetWorldPositionFromCell(28, 4);
            Assert.True(fixture.FramesUntil(() => script.CurrentScriptState is StateFightDoctor, 600));
            Assert.True(doors[2].IsLocked);
            Assert.Equal("Boss Door - Locked", doors[2].Name);

            // Kill each wave as it comes and hit the doctor whenever he is back.
            Assert.True(fixture.FramesUntil(() =>
            {
                foreach (var m in scene.MonsterManager.Monsters.Where(m => m.IsAlive).ToList())
                {
                    if (m is DrOdious)
                        m.TakeDamage(1, DamageType.Projectile, scene.Player, Vector2.UnitX, m.Fixture.Body.Position);
                    else
                        m.Die(scene.Player);
                }
                return script.CurrentScriptState is StateEscape;
            }, 20000));
            Assert.True(scene.Player.CanAttack && scene.Player.IsMotionInputEnabled);

            // After the doctor's last lines the countdown runs and the final door opens.
            Assert.True(fixture.FramesUntil(() => !doors[3].IsLocked, 6000));
            Assert.True(ScreenManager.Instance.HudManager.CountdownDisplay.Visible);
            return script;
        }

        [Fact]
        public void FinalFloorRunsToTheEscapeAndTheTriggerEndsTheCampaign()
        {
            var script = EnterEscape("EndGameWin");
            var trigger = script.Map.PropList.OfType<Trigger>().Single();
            Assert.Equal("ESCAPE!", trigger.Name);
            Assert.Equal(script.Map.GetWorldPositionFromCell(76, 4), trigger.Fixture.Body.Position);

            trigger.Activate(script.Player);
            Assert.True(SaveManager.Instance.LoadPlayer("EndGameWin", out PlayerSaveData saved));
            Assert.Equal(19, saved.CurrentFloor);

            Assert.True(fixture.FramesUntil(() => fixture.Screen<EndGameScreen>() != null, 2000));
            Assert.True(fixture.FramesUntil(() => fixture.Screen<CreditsScreen>() != null, 6000));
            var names = ScreenManager.Instance.GetScreens().Select(s => s.GetType().Name).ToArray();
            Assert.Equal(new[] { "BackgroundScreen", "MainMenuScreen", "MessageBoxScreen", "CreditsScreen" }, names);
        }

        [Fact]
        public void CountdownRunningOutReloadsTheFinalFloor()
        {
            var scene = LoadSave(fixture, "EndGameLate", 18);
            var script = (FinalBossLevelScript)scene.LevelScript;
            // Straight to the escape once the intro line is over, as if the doctor had just died.
            Assert.True(fixture.FramesUntil(() => !scene.Map.PropList.OfType<BossDoor>().First().IsLocked, 3000));
            script.EnterState(new StateEscape(script));
            Assert.True(fixture.FramesUntil(() => !script.FinalDoor.IsLocked, 6000));
            scene.Player.Stats.Health = 1;
            var clock = System.Diagnostics.Stopwatch.StartNew();
            Assert.True(fixture.FramesUntil(() => SceneManager.Instance.CurrentScene != scene && fixture.Screen<LoadingScreen>() == null, 20000));
            Assert.InRange(clock.Elapsed.TotalSeconds, 60, 200);
            var reloaded = SceneManager.Instance.CurrentScene;
            Assert.Equal(18, SceneManager.Instance.FloorNumber);
            Assert.IsType<FinalBossLevelScript>(reloaded.LevelScript);
            Assert.Equal(reloaded.Player.Stats.MaxHealth, reloaded.Player.Stats.Health);
        }
    }
}
