/*
 * Menus: the main menu, options (volumes), graphics, controls, bindings and credits screens,
 * driven by the keys their own HandleInput reads, with what they save read back from
 * UserSettings.xml through SaveManager.LoadSettings.
 */
using System.Linq;
using Core.Input;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using ZomLib;
using ZomLib.Input;
using HUD;

namespace ZomTests.Game
{
    [Collection("Game")]
    public class MenuTests
    {
        private readonly GameFixture fixture;

        /// <summary>
        /// xUnit builds a new instance for each test, so this constructor runs before every test in
        /// the class.
        /// </summary>
        public MenuTests(GameFixture fixture)
        {
            this.fixture = fixture;
            // Screens draw with the HUD fonts, so the constructor waits until the font has loaded
            // before any screen is opened.
            Assert.True(fixture.FramesUntil(() => ScreenManager.Instance.HudManager?.HudFont24 != null));
            // Removes every screen so that GetScreens().Last() in a test can only be a screen that
            // the test itself opened, or one that its key presses opened.
            foreach (var s in ScreenManager.Instance.GetScreens()) ScreenManager.Instance.RemoveScreen(s);
        }

        /// <summary>
        /// Adds the screen for player one and returns it as its own type, so a test can read
        /// members such as CurrentSelectionIndex without a cast.
        /// </summary>
        internal static T Open<T>(T screen) where T : GameScreen
        {
            ScreenManager.Instance.AddScreen(screen, PlayerIndex.One);
            return screen;
        }

        /// <summary>Each key as a new press on its own frame of input, handed to the screen.</summary>
        internal static void Press(GameScreen screen, params Keys[] keys)
        {
            foreach (Keys key in keys)
            {
                // A fresh InputState has no earlier keyboard state, so the key counts as newly
                // pressed rather than held. Keys.None gives the screen a frame with nothing
                // pressed.
                var input = new InputState();
                // Only slot 0, player one's keyboard, is set.
                input.CurrentKeyboardStates[0] = new KeyboardState(key);
                screen.HandleInput(input);
            }
        }

        /// <summary>
        /// A screen counts as closed while it is still transitioning out (IsExiting) as well as
        /// after it has been removed.
        /// </summary>
        internal static bool Closed(GameScreen screen) => screen.IsExiting || !ScreenManager.Instance.GetScreens().Contains(screen);

        /// <summary>
        /// Reads UserSettings.xml back through SaveManager, so the assertions check what was
        /// written to disk and not only the object in memory.
        /// </summary>
        private static UserSettings Reloaded()
        {
            SaveManager.Instance.LoadSettings();
            return SaveManager.Instance.UserSettings;
        }

        [Fact]
        public void MainMenuKeysMoveTheSelectionAndOpenOptions()
        {
            var menu = Open(new MainMenuScreen(false));
            // Two Downs move the index from 0 to 10. One more Down and two Ups leave it at 5, the
            // entry whose Enter pushes OptionsMenuScreen on top.
            Assert.Equal(0, menu.CurrentSelectionIndex);
            Press(menu, Keys.Down, Keys.Down);
            Assert.Equal(10, menu.CurrentSelectionIndex);
            Press(menu, Keys.Down, Keys.Up, Keys.Up, Keys.Enter);
            Assert.Equal(5, menu.CurrentSelectionIndex);
            Assert.IsType<OptionsMenuScreen>(ScreenManager.Instance.GetScreens().Last());
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void VolumesStepByATenthClampAndAreSavedOnBack(bool fromPause)
        {
            SaveManager.Instance.UserSettings.MusicVolume = 0.7f;
            SaveManager.Instance.UserSettings.SfxVolume = 0.2f;
            GameScreen options = fromPause ? Open(new PauseOptionsMenuScreen()) : Open(new OptionsMenuScreen());
            // The pause version needs one Down to reach the music row, and the main options screen
            // needs two.
            Press(options, fromPause ? new[] { Keys.Down } : new[] { Keys.Down, Keys.Down });
            // Music starts at 0.7. Four Rights give 0.8, 0.9, 1.0 and then stay at 1.0 because of
            // the clamp, and one Left gives 0.9.
            Press(options, Keys.Right, Keys.Right, Keys.Right, Keys.Right, Keys.Left);
            // Down moves to the effects row. Sfx starts at 0.2, and three Lefts give 0.1, 0.0 and
            // 0.0 at the clamp; one Right gives 0.1.
            Press(options, Keys.Down, Keys.Left, Keys.Left, Keys.Left, Keys.Right);
            Assert.Equal(0.9f, SaveManager.Instance.UserSettings.MusicVolume, 3);
            Assert.Equal(0.1f, SaveManager.Instance.UserSettings.SfxVolume, 3);
            Press(options, Keys.Escape);
            Assert.True(Closed(options));
            Assert.Equal(0.9f, Reloaded().MusicVolume, 3);
            // UserSettings is read here after Reloaded(), so this checks the saved effects volume.
            Assert.Equal(0.1f, SaveManager.Instance.UserSettings.SfxVolume, 3);
        }

        [Fact]
        public void GraphicsBackDropsEditsAndApplySavesAndAppliesThem()
        {
            var settings = SaveManager.Instance.UserSettings;
            bool fullScreen = settings.FullScreen;
            var graphics = Open(new GraphicsMenuScreen(Alignment.BottomCenter));
            // Right flips full screen on the row that is selected first, and Escape leaves without
            // keeping the change.
            Press(graphics, Keys.Right, Keys.Escape);
            Assert.True(Closed(graphics));
            Assert.Equal(fullScreen, Reloaded().FullScreen);

            graphics = Open(new GraphicsMenuScreen(Alignment.BottomCenter));
            // Two Ups from that row reach the entry whose Enter saves the setting and applies it
            // to the graphics device.
            Press(graphics, Keys.Right, Keys.Up, Keys.Up, Keys.Enter);
            Assert.Equal(!fullScreen, Reloaded().FullScreen);
            Assert.Equal(!fullScreen, RenderManager.Instance.GraphicsDeviceManager.IsFullScreen);
            Assert.Equal(SaveManager.Instance.UserSettings.Resolution, RenderManager.Instance.GetCurrentResolution());

            // Toggling a second time puts full screen back as it was, so later tests in the shared
            // game start from the same display mode.
            Press(Open(new GraphicsMenuScreen(Alignment.BottomCenter)), Keys.Right, Keys.Up, Keys.Up, Keys.Enter);
            Assert.Equal(fullScreen, Reloaded().FullScreen);
        }

        [Fact]
        public void ControlsSwitchDeviceToggleVibrationClampSensitivityAndSaveOnBack()
        {
            var settings = SaveManager.Instance.UserSettings;
            settings.ControlsMode = ControlsModeEnum.Keyboard;
            settings.RumbleEnabled = true;
            settings.MouseSensitivity = 4.85f;
            var controls = Open(new ControlsMenuScreen(Alignment.BottomCenter));
            // Right switches Keyboard to Gamepad. In gamepad mode, two Downs reach vibration, and
            // Right turns it off.
            Press(controls, Keys.Right, Keys.Down, Keys.Down, Keys.Right);
            Assert.Equal(ControlsModeEnum.Gamepad, settings.ControlsMode);
            Assert.False(settings.RumbleEnabled);
            // The row just above vibration opens the controller layout screen, which is then
            // removed by hand so that input goes back to the controls menu.
            Press(controls, Keys.Up, Keys.Enter);
            Assert.IsType<ViewXboxControlsMenuScreen>(ScreenManager.Instance.GetScreens().Last());
            ScreenManager.Instance.RemoveScreen(ScreenManager.Instance.GetScreens().Last());

            // Up and Left switch back to Keyboard. With keyboard selected, the same two Downs land
            // on mouse sensitivity, and three Rights from 4.85 stop at the upper bound of 5.
            Press(controls, Keys.Up, Keys.Left, Keys.Down, Keys.Down, Keys.Right, Keys.Right, Keys.Right);
            Assert.Equal(ControlsModeEnum.Keyboard, settings.ControlsMode);
            Assert.Equal(5f, settings.MouseSensitivity, 3);
            settings.MouseSensitivity = 0.25f;
            // Starting from 0.25, two Lefts stop at the lower bound of 0.1.
            Press(controls, Keys.Left, Keys.Left);
            Assert.Equal(0.1f, settings.MouseSensitivity, 3);
            Press(controls, Keys.Escape);
            settings = Reloaded();
            Assert.Equal(0.1f, settings.MouseSensitivity, 3);
            Assert.False(settings.RumbleEnabled);
            Assert.Equal(ControlsModeEnum.Keyboard, settings.ControlsMode);
        }

        [Fact]
        public void BindingsTakeAKeyAndAMouseButtonMoveDuplicatesOverAndReset()
        {
            // Starts from the default bindings, so the first row is MoveUp and Q belongs to
            // another action.
            InputManager.Instance.ResetBindings();
            var keybinds = Open(new KeybindMenuScreen());
            Press(keybinds, Keys.Enter);
            Assert.IsType<BindKeyPromptScreen>(ScreenManager.Instance.GetScreens().Last());
            // The bind prompt reads raw window input, so the key press is injected through
            // InputWindowHook and then given 30 frames to arrive.
            InputWindowHook.Instance.InputReceiver.InjectKeyPress(Keys.Q);
            fixture.Frames(30);
            Press(keybinds, Keys.None, Keys.Down, Keys.Enter);
            // The second row, MoveDown, is bound to the middle mouse button in the same way.
            InputWindowHook.Instance.InputReceiver.InjectMousePress(MouseButtons.Middle);
            fixture.Frames(30);
            Press(keybinds, Keys.None, Keys.Escape);

            var saved = Reloaded().Bindings;
            Assert.Equal(Keys.Q, saved[InputAction.MoveUp].Key);
            // Binding Q to MoveUp empties CycleWeapon's binding, so the key is moved to the new
            // action and not shared between the two.
            Assert.Equal(new Binding(), saved[InputAction.CycleWeapon]);
            Assert.True(saved[InputAction.MoveDown].MiddleMouse);
            // Binding a mouse button clears the key that MoveDown had.
            Assert.Equal(Keys.None, saved[InputAction.MoveDown].Key);

            keybinds = Open(new KeybindMenuScreen());
            // Two Ups from the first row reach the reset entry; Escape then saves the restored
            // defaults.
            Press(keybinds, Keys.Up, Keys.Up, Keys.Enter, Keys.Escape);
            Assert.Equal(InputManager.CreateDefaultBindings(), Reloaded().Bindings);
        }

        private class Credits : CreditsScreen
        {
            public Credits() : base(true) { }
            /// <summary>
            /// Exposes the protected container's vertical position so the scroll can be measured.
            /// </summary>
            public float Top => mainContainer.Position.Y;
        }

        [Fact]
        public void CreditsScrollAndLeaveOnBack()
        {
            var credits = Open(new Credits());
            float start = credits.Top;
            fixture.Frames(60);
            // After 60 frames the container must have moved more than 30 units upward; the failure
            // message shows both positions.
            Assert.True(credits.Top < start - 30, start + " " + credits.Top);
            Press(credits, Keys.Escape);
            Assert.True(Closed(credits));
        }
    }
}
