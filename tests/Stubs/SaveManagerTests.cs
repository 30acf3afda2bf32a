/*
 * SaveManager over the EasyStorage stand-in: settings and a character written to a save folder
 * (pointed at a temp dir through ZOM_SAVE_DIR) are read back by a fresh SaveManager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EasyStorage;
using Microsoft.Xna.Framework.Input;
using Xunit;
using ZomLib;
using ZomLib.Input;

namespace ZomTests.Stubs
{
    public class SaveManagerTests : IDisposable
    {
        // Initialize would also push the loaded settings into the XACT audio engine, which a test
        // has not got, so this picks the save device the way Initialize does and stops there.
        private class TempSaveManager : SaveManager
        {
            public TempSaveManager()
            {
                saveDevice = new SharedSaveDevice();
                saveDevice.PromptForDevice();
            }
        }

        private readonly string saveDir = Path.Combine(Path.GetTempPath(), "zom_save_" + Guid.NewGuid().ToString("N"));

        public SaveManagerTests()
        {
            Environment.SetEnvironmentVariable("ZOM_SAVE_DIR", saveDir);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("ZOM_SAVE_DIR", null);
            if (Directory.Exists(saveDir))
                Directory.Delete(saveDir, true);
        }

        [Fact]
        public void SettingsSavedAreLoadedBack()
        {
            var writer = new TempSaveManager();
            writer.LoadSettings();
            writer.UserSettings.MusicVolume = 0.25f;
            InputManager.Instance.Bindings = InputManager.CreateDefaultBindings();
            InputManager.Instance.Bindings[InputAction.MoveUp] = new Binding { Key = Keys.Up };
            writer.SaveSettings();

            var reader = new TempSaveManager();
            reader.LoadSettings();

            Assert.Equal(0.25f, reader.UserSettings.MusicVolume);
            Assert.Equal(Keys.Up, reader.UserSettings.Bindings[InputAction.MoveUp].Key);
        }

        [Fact]
        public void CharacterSavedIsListedLoadedBackAndDeleted()
        {
            var writer = new TempSaveManager();
            writer.LoadSettings();
            writer.SaveSettings();
            var player = new Player() { Stats = { PlayerChosenName = "Tess", PlayerGivenName = "Tess Hart" } };
            Assert.True(writer.SavePlayer(player, 3, 42));

            var reader = new TempSaveManager();
            string[] names;
            List<PlayerSaveData> saves;
            Assert.True(reader.GetCharacterSaveFilenames(out names));
            Assert.Contains("Tess", names);
            Assert.True(reader.GetAllPlayerData(out saves));

            // The settings file shares the folder but is not a character.
            PlayerSaveData save = Assert.Single(saves);
            Assert.Equal("Tess", save.SaveFilename);
            Assert.Equal("Tess Hart", save.Player.Stats.PlayerGivenName);
            Assert.Equal(3, save.CurrentFloor);
            Assert.Equal(42, save.Seed);

            Assert.True(reader.DeleteSavedGame("Tess"));
            Assert.True(reader.GetCharacterSaveFilenames(out names));
            Assert.DoesNotContain("Tess", names);
        }
    }
}
