/*
 * Saves: Continue and Delete through SelectGameScreen, the weapons a save carries, Pause → Save and
 * Quit, Game Over → Restart Floor / Quit, and when SavingEnabled holds. Characters are written with
 * SaveManager and entered the way Select Game enters them (SceneManager.LoadGame, then LoadingScreen).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Xunit;
using ZomLib;
using ZomLib.Audio;
using ZomLib.Input;
using ZomLib.Screens;
using ZomLib.Weapons;

namespace ZomTests.Game
{
    [Collection("Game")]
    public class SaveTests
    {
        /// <summary>
        /// Private and protected instance fields, used for every reflective read in this class.
        /// </summary>
        private const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;
        private readonly GameFixture fixture;
        private readonly string dir;

        public SaveTests(GameFixture fixture)
        {
            this.fixture = fixture;
            // Character saves are files named after the chosen name, stored in this folder next to
            // UserSettings.xml.
            dir = Path.Combine(fixture.SaveDir, "LotE Save Data");
        }

        private static T Field<T>(object o, string name)
        {
            // Type.GetField with NonPublic does not return private fields declared on a base type,
            // so each base class is searched in turn. If no class declares the field,
            // MissingFieldException is thrown.
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Hidden);
                if (f != null)
                    return (T)f.GetValue(o);
            }
            throw new MissingFieldException(name);
        }

        /// <summary>
        /// HUD text keeps its content in a private StringBuilder, and this returns its current
        /// string.
        /// </summary>
        private static string Text(object hudText) => Field<System.Text.StringBuilder>(hudText, "stringBuilder").ToString();

        private static Player NewPlayer(string name, int level = 1) =>
            new Player { Stats = { PlayerChosenName = name, PlayerGivenName = name + " G", HasCompletedTutorial = true, CurrentLevel = level } };

        // The main menu alone, as Quit leaves it, and no characters saved.
        private void AtMainMenu()
        {
            fixture.ToMainMenu();
            // Every file except UserSettings.xml is deleted, so saved settings carry over while
            // characters do not.
            if (Directory.Exists(dir))
                foreach (string f in Directory.GetFiles(dir).Where(f => Path.GetFileName(f) != "UserSettings.xml"))
                    File.Delete(f);
        }

        /// <summary>
        /// The screen's private entry list. The first entry is not a character slot; character
        /// slots follow it.
        /// </summary>
        private List<ZomMenuEntry> Slots(SelectGameScreen screen) => Field<List<ZomMenuEntry>>(screen, "zomMenuEntries");

        private SelectGameScreen OpenSelectGame()
        {
            var screen = new SelectGameScreen();
            ScreenManager.Instance.AddScreen(screen, PlayerIndex.One);
            // Two frames run before the entries are read.
            fixture.Frames(2);
            return screen;
        }

        private Scene Enter(int floor, int seed, Player player)
        {
            AtMainMenu();
            // The save data is built in memory with the file named after the chosen name, and the
            // floor is entered from the main menu the way Select Game does it.
            return fixture.EnterFloor(new PlayerSaveData { SaveVersion = "1", CurrentFloor = floor, Seed = seed, SaveFilename = player.Stats.PlayerChosenName, Player = player });
        }

        [Fact]
        public void ContinueListsLevelAndDisplayFloorAndLoadsTheChosenFloorFromItsSeedThenSaves()
        {
            AtMainMenu();
            Assert.True(SaveManager.Instance.SavePlayer(NewPlayer("Ann", 3), 4, 777));
            Assert.True(SaveManager.Instance.SavePlayer(NewPlayer("Ben", 7), 20, 5));
            // Ann's file is dated back so that the write made on entering the game can be detected
            // later.
            File.SetLastWriteTimeUtc(Path.Combine(dir, "Ann"), new DateTime(2000, 1, 1));

            SelectGameScreen select = OpenSelectGame();
            // The first entry is skipped, and the slots are sorted by file name so the assertions
            // below have a fixed order.
            var slots = Slots(select).Skip(1).Cast<CharacterSlotMenuEntry>().OrderBy(s => s.PlayerSaveData.SaveFilename).ToList();
            Assert.Equal(new[] { "Ann", "Ben" }, slots.Select(s => Text(Field<object>(s, "charNameText"))));
            Assert.Equal(new[] { "Level: 3", "Level: 7" }, slots.Select(s => Text(Field<object>(s, "charLevelText"))));
            // Floor 4 is displayed as "Floor: 16" and floor 20 as "Floor: B1"; only Ben's slot
            // shows the endless-mode text.
            Assert.Equal(new[] { "Floor: 16", "Floor: B1" }, slots.Select(s => Text(Field<object>(s, "charFloorText"))));
            Assert.Equal(new[] { false, true }, slots.Select(s => Field<HUD.HUDText>(s, "endlessModeText").Visible));

            slots[0].OnSelected(PlayerIndex.One);
            Assert.True(fixture.FramesUntil(() => fixture.Screen<LoadingScreen>() == null && fixture.Screen<GameplayScreen>()?.IsActive == true));
            var rand = new Random(777);
            int floorSeed = 0;
            // The floor seed is the last of floor + 1 draws from Random(save seed). For Ann that
            // is seed 777 and five draws, i = 0 to 4.
            for (int i = 0; i <= 4; i++)
                floorSeed = rand.Next();
            Assert.Equal(4, SceneManager.Instance.FloorNumber);
            Assert.Equal(floorSeed, SceneManager.Instance.CurrentFloorSeed);
            Assert.Equal("Ann", SceneManager.Instance.CurrentScene.Player.Stats.PlayerChosenName);
            // Entering from the slot writes the save again, so the date is no longer the one set
            // earlier.
            Assert.True(File.GetLastWriteTimeUtc(Path.Combine(dir, "Ann")).Year > 2000);
        }

        [Fact]
        public void ASavedPlayerKeepsItsWeaponsClipAndSelectionAndGetsThemBackOnTheFloor()
        {
            // Floor 0 with the tutorial done hands out the starting weapons.
            Scene scene = Enter(0, 31, NewPlayer("Gunner"));
            Player p = scene.Player;
            // Cycling moves the selection to the secondary gun; the last assertion checks that
            // this selection is restored.
            p.CycleWeapons();
            ((GunWeapon)p.SecondaryWeapon).AmmoInClip = 3;
            Assert.True(SaveManager.Instance.SaveCurrentPlayer());

            PlayerSaveData save;
            Assert.True(SaveManager.Instance.LoadPlayer("Gunner", out save));
            Assert.IsType<ShotgunWeapon>(save.Player.PrimaryWeapon);
            Assert.IsType<GunWeapon>(save.Player.SecondaryWeapon);
            Assert.IsType<MeleeWeapon>(save.Player.MeleeWeapon);
            Assert.Equal(3, ((GunWeapon)save.Player.SecondaryWeapon).AmmoInClip);
            Assert.Equal(p.CurrentWeaponType, save.Player.CurrentWeaponType);
            Assert.Equal(p.PrimaryWeapon.BaseName, save.Player.PrimaryWeapon.BaseName);

            // Re-entering on another floor with the loaded player must reattach each weapon to the
            // new player as its Owner.
            Player back = Enter(2, 31, save.Player).Player;
            Assert.Same(back, back.SecondaryWeapon.Owner);
            Assert.Equal(3, ((GunWeapon)back.SecondaryWeapon).AmmoInClip);
            Assert.Same(back.SecondaryWeapon, back.CurrentWeapon);
        }

        [Fact]
        public void DeleteAsksFirstCancelKeepsTheFileConfirmRemovesItAndAMissingFileShowsTheError()
        {
            AtMainMenu();
            SaveManager.Instance.SavePlayer(NewPlayer("Cat"), 1, 1);
            SaveManager.Instance.SavePlayer(NewPlayer("Dov"), 1, 1);
            SelectGameScreen select = OpenSelectGame();
            Func<string, CharacterSlotMenuEntry> slot = n => Slots(select).OfType<CharacterSlotMenuEntry>().Single(s => s.PlayerSaveData.SaveFilename == n);
            // Puts the private selection index of ZomMenuScreen on the named slot before deletion
            // is requested.
            Action<string> pick = n => typeof(ZomMenuScreen).GetField("currentSelectionIndex", Hidden).SetValue(select, Slots(select).IndexOf(slot(n)));

            pick("Cat");
            slot("Cat").OnDeleted(PlayerIndex.One);
            fixture.Frames(2);
            // Cancelling the confirmation box leaves the save file in place.
            fixture.Screen<MessageBoxScreen>().OnCancel(PlayerIndex.One);
            Assert.True(File.Exists(Path.Combine(dir, "Cat")));

            slot("Cat").OnDeleted(PlayerIndex.One);
            fixture.Frames(2);
            fixture.Screen<MessageBoxScreen>().OnAccept(PlayerIndex.One);
            Assert.False(File.Exists(Path.Combine(dir, "Cat")));
            Assert.Equal(new[] { "Dov" }, Slots(select).OfType<CharacterSlotMenuEntry>().Select(s => s.PlayerSaveData.SaveFilename));

            // The file is deleted behind the screen's back, so confirming fails. The error box
            // appears, and the slot is still removed from the list.
            File.Delete(Path.Combine(dir, "Dov"));
            pick("Dov");
            slot("Dov").OnDeleted(PlayerIndex.One);
            fixture.Frames(2);
            fixture.Screen<MessageBoxScreen>().OnAccept(PlayerIndex.One);
            fixture.Frames(2);
            Assert.Equal("Error deleting file.", Field<string>(fixture.Screen<MessageBoxScreen>(), "message"));
            Assert.Empty(Slots(select).OfType<CharacterSlotMenuEntry>());
        }

        [Fact]
        public void PauseResumeSwallowsTheClickAndSaveAndQuitSavesThenShowsTheMenuWithMusic()
        {
            Player p = Enter(3, 8, NewPlayer("Pia")).Player;
            ScreenManager.Instance.AddScreen(new PauseMenuScreen(), PlayerIndex.One);
            fixture.Frames(2);
            List<ZomMenuEntry> entries = Field<List<ZomMenuEntry>>(fixture.Screen<PauseMenuScreen>(), "zomMenuEntries");
            // The third entry reads "Save and Quit" only while saving is enabled; the last test
            // sees "Quit" there.
            Assert.Equal(new[] { "Resume Game", "Options", "Save and Quit" }, entries.Select(e => Text(e.Label)));
            Assert.False(fixture.Screen<GameplayScreen>().IsActive);

            entries[0].OnSelected(PlayerIndex.One);
            // Resume sets JustUnpaused, so the click that chose Resume is not taken as gameplay
            // input.
            Assert.True(InputManager.Instance.JustUnpaused);
            Assert.True(fixture.FramesUntil(() => fixture.Screen<PauseMenuScreen>() == null && fixture.Screen<GameplayScreen>().IsActive));
            Assert.True(ScreenManager.Instance.HudManager.ShowHUD);

            ScreenManager.Instance.AddScreen(new PauseMenuScreen(), PlayerIndex.One);
            fixture.Frames(2);
            // XP is changed after entering so the save can be shown to come from Save and Quit.
            p.Stats.CurrentXP = 42;
            Field<List<ZomMenuEntry>>(fixture.Screen<PauseMenuScreen>(), "zomMenuEntries")[2].OnSelected(PlayerIndex.One);
            PlayerSaveData save;
            Assert.True(SaveManager.Instance.LoadPlayer("Pia", out save));
            Assert.Equal(42, save.Player.Stats.CurrentXP);
            Assert.Equal(3, save.CurrentFloor);
            Assert.True(fixture.FramesUntil(() => fixture.Screen<LoadingScreen>() == null && fixture.Screen<MainMenuScreen>() != null));
            Assert.Null(fixture.Screen<GameplayScreen>());
            // Quitting goes back to the main menu with no gameplay screen and the title music
            // playing.
            Assert.Equal("music_title", AudioManager.Instance.CurrentSongCue.Name);
        }

        [Fact]
        public void DeathShowsGameOverOverARunningSceneRestartUsesTheEntrySnapshotRefilledAndQuitSavesNothing()
        {
            // Entered hurt and with no shells: the restart refills what the snapshot lacks.
            Player hurt = NewPlayer("Dee");
            // Marked initialized so the player enters with 10 health as given.
            hurt.HasBeenInitialized = true;
            hurt.Stats.Health = 10;
            Scene scene = Enter(2, 12, hurt);
            Player p = scene.Player;
            int entryXP = p.Stats.CurrentXP;
            // XP and shell changes made after entering are not part of the snapshot that Restart
            // Floor uses.
            p.Stats.CurrentXP = entryXP + 50;
            p.Stats.Ammo[0] = 1;
            p.TakeDamage(100000, DamageType.Projectile, null, Vector2.UnitX, p.Position);
            fixture.Frames(2);
            Assert.NotNull(fixture.Screen<GameOverMenuScreen>());
            // Game Over is shown over the gameplay screen while that screen is still active.
            Assert.True(fixture.Screen<GameplayScreen>().IsActive);

            List<ZomMenuEntry> entries = Field<List<ZomMenuEntry>>(fixture.Screen<GameOverMenuScreen>(), "zomMenuEntries");
            entries[0].OnSelected(PlayerIndex.One);
            Assert.True(fixture.FramesUntil(() => SceneManager.Instance.CurrentScene != scene && fixture.Screen<LoadingScreen>() == null && fixture.Screen<GameOverMenuScreen>() == null));
            Player again = SceneManager.Instance.CurrentScene.Player;
            Assert.Equal(2, SceneManager.Instance.FloorNumber);
            // The restart brings back the XP the player had on entering, then fills health and
            // ammo to their maxima.
            Assert.Equal(entryXP, again.Stats.CurrentXP);
            Assert.Equal(again.Stats.MaxHealth, again.Stats.Health);
            Assert.Equal(again.Stats.MaxAmmo[0], again.Stats.Ammo[0]);

            string file = Path.Combine(dir, "Dee");
            // The file is dated back so that any save made by Quit would change the year.
            File.SetLastWriteTimeUtc(file, new DateTime(2000, 1, 1));
            again.TakeDamage(100000, DamageType.Projectile, null, Vector2.UnitX, again.Position);
            fixture.Frames(2);
            Field<List<ZomMenuEntry>>(fixture.Screen<GameOverMenuScreen>(), "zomMenuEntries")[1].OnSelected(PlayerIndex.One);
            Assert.True(fixture.FramesUntil(() => fixture.Screen<LoadingScreen>() == null && fixture.Screen<MainMenuScreen>() != null));
            // Quitting from Game Over does not write the file.
            Assert.Equal(2000, File.GetLastWriteTimeUtc(file).Year);
        }

        [Fact]
        public void SavingIsOffInATrialCampaignAndAfterAStorageError()
        {
            AtMainMenu();
            Assert.True(SaveManager.Instance.SavingEnabled);
            try
            {
                SceneManager.Instance.IsTrialCampaign = true;
                // Saving is off during a trial campaign, and SavePlayer writes no file.
                Assert.False(SaveManager.Instance.SavingEnabled);
                Assert.False(SaveManager.Instance.SavePlayer(NewPlayer("Tri"), 1, 1));
                Assert.False(File.Exists(Path.Combine(dir, "Tri")));
                SceneManager.Instance.IsTrialCampaign = false;

                // A name the save folder can't hold is a storage error, and saving stays off.
                Assert.False(SaveManager.Instance.SavePlayer(NewPlayer("no/such/dir"), 1, 1));
                Assert.False(SaveManager.Instance.SavingEnabled);
                ScreenManager.Instance.AddScreen(new PauseMenuScreen(), PlayerIndex.One);
                fixture.Frames(1);
                List<ZomMenuEntry> entries = Field<List<ZomMenuEntry>>(fixture.Screen<PauseMenuScreen>(), "zomMenuEntries");
                Assert.Equal("Quit", Text(entries[2].Label));
                // Resume closes the pause menu opened here.
                entries[0].OnSelected(PlayerIndex.One);
            }
            finally
            {
                SceneManager.Instance.IsTrialCampaign = false;
                // Both flags are reset so later tests in the shared game can save again.
                typeof(SaveManager).GetField("storageErrorOccurred", Hidden).SetValue(SaveManager.Instance, false);
            }
        }
    }
}
