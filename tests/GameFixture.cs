/*
 * Starts the real program once for the tests that need it: ZomGame as Program.Main creates it (a
 * window and GraphicsDevice under Xvfb, sound into OpenAL's null output), stepped frame by frame
 * with Game.RunOneFrame. Saves go to a fresh temporary folder. Tests share singletons, so they
 * run one at a time.
 */
using System;
using System.IO;
using System.Linq;
using GameStateManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZomTests
{
    public class GameFixture : IDisposable
    {
        public readonly ZomGame.ZomGame Game;
        public readonly string SaveDir = Path.Combine(Path.GetTempPath(), "zomtests_" + Guid.NewGuid().ToString("N"));

        public GameFixture()
        {
            Environment.SetEnvironmentVariable("ZOM_SAVE_DIR", SaveDir);
            Environment.SetEnvironmentVariable("ALSOFT_DRIVERS", "null");
            Game = new ZomGame.ZomGame();
            Game.RunOneFrame();
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Game.RunOneFrame();
            }
        }

        /// <summary>Steps frames until the condition holds; false after the given number of frames.</summary>
        public bool FramesUntil(Func<bool> condition, int maxFrames = 600)
        {
            for (int i = 0; i < maxFrames && !condition(); i++)
            {
                Game.RunOneFrame();
            }
            return condition();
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
