/*
 * New character: Play Game → Create New Character, driven through the screen's own talking-head
 * prompts (the MenuInputs it enables) and the name input screen's character handler.
 */
using System.Linq;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Xunit;
using ZomLib;
using ZomLib.Level.Scripts;
using ZomLib.Screens;

namespace ZomTests.Game
{
    /// <summary>
    /// This collection shares the game fixture with the other "Game" tests, and tests in one
    /// collection run one after another.
    /// </summary>
    [Collection("Game")]
    public class NewCharacterTests
    {
        private readonly GameFixture fixture;

        public NewCharacterTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>The real screen; exposes the prompts it enabled so a test can press them.</summary>
        internal class CreateScreen : CreateNewCharacterScreen
        {
            public CreateScreen() : base(false) { }
            /// <summary>
            /// Returns null when the slot is past the end of the list or holds no prompt. Slot 0 is
            /// the main prompt, and slot 2 holds the skip prompt when it is offered.
            /// </summary>
            public string Prompt(int slot) => menuInputs.Count > slot ? menuInputs[slot]?.Label : null;
            /// <summary>
            /// Calls the prompt's handler directly for player one, as pressing its button would.
            /// </summary>
            public void Press(int slot) => menuInputs[slot].OnButtonPress(PlayerIndex.One);
            public string Name => nameInput;
            /// <summary>
            /// Reads the talking head's private fullText by reflection so tests can check what the
            /// character says.
            /// </summary>
            public string Said => talkingHead.GetType().GetField("fullText", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(talkingHead) as string;
        }

        internal static CreateScreen Open(GameFixture fixture)
        {
            Assert.True(fixture.FramesUntil(() => ScreenManager.Instance.HudManager?.HudFont24 != null));
            // Clears the screen stack as MenuTests does, then waits for the opening dialogue to
            // offer "Continue".
            foreach (var s in ScreenManager.Instance.GetScreens()) ScreenManager.Instance.RemoveScreen(s);
            var screen = new CreateScreen();
            ScreenManager.Instance.AddScreen(screen, PlayerIndex.One);
            Assert.True(fixture.FramesUntil(() => screen.Prompt(0) == "Continue", 2000));
            return screen;
        }

        internal static void Type(GameFixture fixture, CreateScreen screen, string text)
        {
            // Continue opens NameInputScreen. Every character, including '\b', goes through
            // HandleTextInput one at a time before the name is accepted.
            screen.Press(0);
            Assert.True(fixture.FramesUntil(() => fixture.Screen<NameInputScreen>() != null));
            var input = fixture.Screen<NameInputScreen>();
            foreach (char c in text) input.HandleTextInput(c);
            input.OnAccept(PlayerIndex.One);
        }

        /// <summary>
        /// Waits for the first prompt to read the given label, with a limit of 3000.
        /// </summary>
        internal static bool Await(GameFixture fixture, CreateScreen screen, string prompt) => fixture.FramesUntil(() => screen.Prompt(0) == prompt, 3000);

        [Fact]
        public void TypedNameStartsTheTutorialFloorAndIsSaved()
        {
            SaveManager.Instance.UserSettings.HasPlayedTutorial = false;
            var screen = Open(fixture);
            // '!' is dropped as invalid, '\b' deletes the 'x', and 's' is appended, so the name
            // becomes "Newbies".
            Type(fixture, screen, "Newbiex!\bs");
            Assert.True(Await(fixture, screen, "Hey!"));
            Assert.Equal("Newbies", screen.Name);
            screen.Press(0);
            Assert.True(Await(fixture, screen, "WHAT?!"));
            screen.Press(0);
            Assert.True(Await(fixture, screen, "Let's do this"));
            // With HasPlayedTutorial false, no skip prompt appears in slot 2.
            Assert.Null(screen.Prompt(2));
            screen.Press(0);

            // The last prompt loads floor 0; the wait lasts until the level script and the
            // gameplay screen both exist.
            Assert.True(fixture.FramesUntil(() => SceneManager.Instance.CurrentScene?.LevelScript != null && fixture.Screen<GameplayScreen>() != null, 3000));
            var player = SceneManager.Instance.CurrentScene.Player;
            Assert.IsType<TutorialLevelScript>(SceneManager.Instance.CurrentScene.LevelScript);
            Assert.False(player.Stats.HasCompletedTutorial);
            Assert.Null(player.CurrentWeapon);
            Assert.True(SaveManager.Instance.LoadPlayer("Newbies", out PlayerSaveData save));
            Assert.Equal(0, save.CurrentFloor);
            Assert.Equal("Newbies", save.Player.Stats.PlayerChosenName);
            Assert.Equal(player.Stats.PlayerGivenName, save.Player.Stats.PlayerGivenName);
            // The saved given name is the scene player's and differs from the typed name.
            Assert.NotEqual("Newbies", save.Player.Stats.PlayerGivenName);
        }

        [Fact]
        public void EmptyDuplicateAndOverlongNamesAreHandledAsTheScreenSays()
        {
            // A save named "Taken" already exists before the screen opens, so typing it later
            // counts as a duplicate.
            SaveManager.Instance.SavePlayer(new Player { Stats = { PlayerChosenName = "Taken" } }, 0, 1);
            var screen = Open(fixture);

            // Every '!' is dropped, and the spaces left behind leave an empty name, which is
            // refused and sends the screen back to "Enter Name".
            Type(fixture, screen, "!!!   ");
            Assert.True(Await(fixture, screen, "Enter Name"));
            Assert.Equal("", screen.Name);
            Assert.StartsWith("What? That's not a name!", screen.Said);

            Type(fixture, screen, "Taken");
            Assert.True(Await(fixture, screen, "Enter Name"));
            Assert.StartsWith("Seriously? \"Taken\"?", screen.Said);

            // The input screen drops invalid characters and stops at 16; Backspace on an empty
            // name does nothing.
            Type(fixture, screen, "\b\bA-b_c d#E0123456789XYZ");
            Assert.True(Await(fixture, screen, "Hey!"));
            // Each "\b" does nothing on the empty name. '-' and '#' are dropped, which leaves
            // "Ab_c dE0123456789XYZ", and that is cut to its first 16 characters.
            Assert.Equal("Ab_c dE012345678", screen.Name);
        }

        [Fact]
        public void SkipTutorialIsOfferedOnceTheTutorialWasPlayedAndStartsArmed()
        {
            // The skip prompt is offered only when the tutorial has been played before.
            SaveManager.Instance.UserSettings.HasPlayedTutorial = true;
            var screen = Open(fixture);
            Type(fixture, screen, "Skipper");
            Assert.True(Await(fixture, screen, "Hey!"));
            screen.Press(0);
            Assert.True(Await(fixture, screen, "WHAT?!"));
            screen.Press(0);
            Assert.True(Await(fixture, screen, "Let's do this"));
            Assert.Equal("Skip tutorial", screen.Prompt(2));
            screen.Press(2);

            Assert.True(fixture.FramesUntil(() => SceneManager.Instance.CurrentScene?.Player?.Stats.PlayerChosenName == "Skipper" && fixture.Screen<GameplayScreen>() != null, 3000));
            var player = SceneManager.Instance.CurrentScene.Player;
            Assert.True(player.Stats.HasCompletedTutorial);
            // Skipping the tutorial gives both guns, whereas the tutorial path starts with no
            // weapon.
            Assert.NotNull(player.PrimaryWeapon);
            Assert.NotNull(player.SecondaryWeapon);
            fixture.Frames(30);
            // After 30 frames the level script is no longer in any script state.
            Assert.Null(SceneManager.Instance.CurrentScene.LevelScript.CurrentScriptState);
        }
    }
}
