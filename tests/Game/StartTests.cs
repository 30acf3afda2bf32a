/*
 * Start: Program.Main's path from ZomGame to the main menu; the tweaker opened from gameplay with
 * `~`; the crash screen after an exception in Update.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using ZomLib;

namespace ZomTests.Game
{
    /// <summary>
    /// Joining the "Game" collection gives this class the single shared GameFixture, so the game
    /// these tests drive is the one the fixture started before any test ran.
    /// </summary>
    [Collection("Game")]
    public class StartTests
    {
        private readonly GameFixture fixture;

        public StartTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void StartReachesTheMainMenuBehindThePressStartScreen()
        {
            // StartScreens was captured on the first frame the main menu appeared. The press-start
            // screen is listed last, after the main menu it sits in front of.
            Assert.Equal(new[] { "BackgroundScreen", "MainMenuScreen", "PressStartScreen" }, fixture.StartScreens);
            Assert.NotNull(SaveManager.Instance.UserSettings);
            Assert.NotNull(RenderManager.Instance.BackBufferRT);
        }

        private static float CullWidth
        {
            // GetValue(null) reads the private static field at the moment of the call, so each
            // read of this property shows whatever the tweaker last wrote.
            get => (float)typeof(Scene).GetField("CULL_WIDTH", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        [Fact]
        public void TildeInGameplayOpensTheTweakerWhoseEntriesChangeLiveValues()
        {
            // A minimal save is loaded from the main menu through the fixture, which ends with an
            // active GameplayScreen to send keys to.
            fixture.EnterFloor(new PlayerSaveData
            {
                SaveVersion = "1", CurrentFloor = 1, Seed = 7, SaveFilename = "Tweaky",
                Player = new Player { Stats = { PlayerChosenName = "Tweaky", PlayerGivenName = "Tweaky", HasCompletedTutorial = true } },
            });

            MenuTests.Press(fixture.Screen<GameplayScreen>(), Keys.OemTilde);
            // The screen the tilde press just added is the last one GetScreens lists.
            GameScreen tweaker = ScreenManager.Instance.GetScreens().Last();
            Assert.Equal("TweakerScreen", tweaker.GetType().Name);
            // The presses below rely on the tweaker's rows following this list's order, so an
            // entry's index is the number of Down presses from the top.
            var names = Tweaker.TweakMan.Instance.Tweakables.Select(t => t.Name).ToList();
            Assert.Contains("ZomLib.HUD.Minimap.DRAW", names);

            float before = CullWidth;
            // If CULL_WIDTH sat at index 5, five Down presses would reach its row and Left would
            // then lower it.
            MenuTests.Press(tweaker, Enumerable.Repeat(Keys.Down, names.IndexOf("ZomLib.Scene.CULL_WIDTH")).Append(Keys.Left).ToArray());
            Assert.True(CullWidth < before);
            fixture.Frames(2);
            // Right raises the value by the same step Left took, so it comes back to the starting
            // value to three decimal places.
            MenuTests.Press(tweaker, Keys.Right);
            Assert.Equal(before, CullWidth, 3);

            // Moving up by the difference of the two indices lands on the minimap entry, which
            // gets a Left and then a Right.
            MenuTests.Press(tweaker, Enumerable.Repeat(Keys.Up, names.IndexOf("ZomLib.Scene.CULL_WIDTH") - names.IndexOf("ZomLib.HUD.Minimap.DRAW")).Append(Keys.Left).Append(Keys.Right).ToArray());
            MenuTests.Press(tweaker, Keys.OemTilde);
            Assert.True(MenuTests.Closed(tweaker));
        }

        private class Thrower : GameComponent
        {
            public int Updates;
            public Thrower(Microsoft.Xna.Framework.Game game) : base(game) { }
            /// <summary>
            /// Each update counts and then throws, so an Updates value of 1 after three frames
            /// shows the crash handling stops further component updates.
            /// </summary>
            public override void Update(GameTime gameTime) { Updates++; throw new InvalidOperationException("forced for the crash screen"); }
        }

        [Fact]
        public void AnExceptionInUpdateShowsTheCrashScreenAndWritesErrLog()
        {
            // An err.log left by an earlier run would otherwise satisfy the asserts below.
            File.Delete("err.log");
            var thrower = new Thrower(fixture.Game);
            fixture.Game.Components.Add(thrower);
            try
            {
                fixture.Frames(3);
                Assert.Equal(1, thrower.Updates);
                Assert.True(ZomGame.ZomGame.handledException);
                Assert.True(ScreenManager.Instance.HandledException);
                string log = File.ReadAllText("err.log");
                Assert.StartsWith("Something Evil happened!", log);
                Assert.Contains("forced for the crash screen", log);
                Assert.Contains("Thrower.Update", log);
            }
            finally
            {
                // The fixture and its singletons are shared, so the component, both crash flags
                // and the log are restored even when an assert fails; later tests would otherwise
                // start in the crash state.
                fixture.Game.Components.Remove(thrower);
                ZomGame.ZomGame.handledException = false;
                ScreenManager.Instance.HandledException = false;
                File.Delete("err.log");
            }
        }
    }
}
