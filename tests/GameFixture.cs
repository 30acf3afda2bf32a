/*
 * Starts the real program once for the tests that need it: ZomGame as Program.Main creates it (a
 * window and GraphicsDevice under Xvfb, sound into OpenAL's null output), stepped frame by frame
 * with Game.RunOneFrame. Saves go to a fresh temporary folder. Tests share singletons, so they
 * run one at a time.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Xunit;
using ZomLib;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZomTests
{
    public class GameFixture : IDisposable
    {
        public readonly ZomGame.ZomGame Game;
        /// <summary>The screens active on the first frame that shows the main menu.</summary>
        public readonly string[] StartScreens;
        public readonly string SaveDir = Path.Combine(Path.GetTempPath(), "zomtests_" + Guid.NewGuid().ToString("N"));

        public GameFixture()
        {
            Environment.SetEnvironmentVariable("ZOM_SAVE_DIR", SaveDir);
            Environment.SetEnvironmentVariable("ALSOFT_DRIVERS", "null");
            Game = new ZomGame.ZomGame();
            Game.RunOneFrame();
            FramesUntil(() => Screen<MainMenuScreen>() != null);
            StartScreens = ScreenManager.Instance.GetScreens().Select(s => s.GetType().Name).ToArray();
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Step(i);
            }
        }

        /// <summary>Steps frames until the condition holds; false after the given number of frames.</summary>
        public bool FramesUntil(Func<bool> condition, int maxFrames = 600)
        {
            for (int i = 0; i < maxFrames && !condition(); i++)
            {
                Step(i);
            }
            return condition();
        }

        // Software rendering is the slow part of a frame here: every eighth frame is drawn.
        private void Step(int frame)
        {
            if (frame % 8 != 0)
            {
                Game.SuppressDraw();
            }
            Game.RunOneFrame();
        }

        /// <summary>Back to the main menu alone, as Quit leaves it (it loads the level tables).</summary>
        public void ToMainMenu()
        {
            foreach (GameScreen screen in ScreenManager.Instance.GetScreens())
            {
                ScreenManager.Instance.RemoveScreen(screen);
            }
            SceneManager.Instance.EndGame();
            LoadingScreen.Load(ScreenManager.Instance, false, false, PlayerIndex.One, new BackgroundScreen(), new MainMenuScreen(false));
            Assert.True(FramesUntil(() => Screen<LoadingScreen>() == null && Screen<MainMenuScreen>() != null));
        }

        /// <summary>From the main menu into a saved floor, as Select Game does it.</summary>
        public Scene EnterFloor(PlayerSaveData save)
        {
            ToMainMenu();
            Scene old = SceneManager.Instance.CurrentScene;
            typeof(SceneManager).GetMethod("LoadGame", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(SceneManager.Instance, new object[] { save });
            LoadingScreen.Load(ScreenManager.Instance, true, false, PlayerIndex.One, new GameplayScreen());
            Assert.True(FramesUntil(() => SceneManager.Instance.CurrentScene != old && Screen<LoadingScreen>() == null && Screen<GameplayScreen>()?.IsActive == true, 3000));
            return SceneManager.Instance.CurrentScene;
        }

        public T Screen<T>() where T : GameScreen
        {
            return ScreenManager.Instance.GetScreens().OfType<T>().LastOrDefault();
        }

        public void Dispose()
        {
            Game.Dispose();
            if (Directory.Exists(SaveDir))
            {
                Directory.Delete(SaveDir, true);
            }
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
