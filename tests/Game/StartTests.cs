/*
 * Start: Program.Main's path from ZomGame to the main menu.
 */
using System.Linq;
using GameStateManagement;
using Xunit;
using ZomLib;

namespace ZomTests.Game
{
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
            Assert.True(fixture.FramesUntil(() => fixture.Screen<PressStartScreen>() != null));
            var screens = ScreenManager.Instance.GetScreens().Select(s => s.GetType().Name).ToArray();
            Assert.Equal(new[] { "BackgroundScreen", "MainMenuScreen", "PressStartScreen" }, screens);
            Assert.NotNull(SaveManager.Instance.UserSettings);
            Assert.NotNull(RenderManager.Instance.BackBufferRT);
        }
    }
}
