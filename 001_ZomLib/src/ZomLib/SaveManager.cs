using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using EasyStorage;
using Microsoft.Xna.Framework;

using Core;

using ZomLib.Input;
using ZomLib.Audio;

namespace ZomLib
{
    public class SaveManager : Singleton<SaveManager>, IGameComponent, IUpdateable
    {
        #region Events
        public event EventHandler<EventArgs> EnabledChanged;
        public event EventHandler<EventArgs> UpdateOrderChanged;
        #endregion Events

        #region Fields
        protected static string DATA_SAVE_DIR = "LotE Save Data";
        protected static string SETTINGS_FILENAME = "UserSettings.xml";

        protected SaveDevice saveDevice;
        protected UserSettings userSettings;

        private int updateOrder = 0;
        private bool enabled = true;

        protected bool loadedSettings = false;
        protected bool notifiedUserAboutStorageError = false;
        protected bool notifiedUserAboutStorageCancelled = false;
        protected bool userCancelledSaveDeviceSelection = false;
        protected bool storageErrorOccurred = false;

        protected bool initialized = false;
        #endregion Fields

        #region Properties
        public bool SavingEnabled
        {
            get
            {
                return !storageErrorOccurred
                    && !userCancelledSaveDeviceSelection
                    && !TrialManager.Instance.IsTrial
                    && !Core.Singleton<SceneManager>.Instance.IsTrialCampaign;
            }
        }

        #region IGameComponent Members
        public bool Enabled
        {
            get
            {
                return enabled;
            }

            set
            {
                if (enabled != value)
                {
                    enabled = value;
                    if (EnabledChanged != null)
                        EnabledChanged(this, null);
                }
            }
        }

        public int UpdateOrder
        {
            get
            {
                return updateOrder;
            }

            set
            {
                if (updateOrder != value)
                {
                    updateOrder = value; 
                    if (UpdateOrderChanged != null)
                        UpdateOrderChanged(this, null);
                }
            }
        }
        #endregion

        public UserSettings UserSettings
        {
            get
            {
                return userSettings;
            }
        }
        #endregion Properties

        public void Initialize()
        {
            if (!initialized)
            {
                saveDevice = new SharedSaveDevice();
                saveDevice.DeviceSelectorCanceled += sharedSaveDevice_DeviceSelectorCanceled;

                saveDevice.DeviceDisconnected += (s, e) =>
                {
                    e.Response = SaveDeviceEventResponse.Nothing;
                };


                PromptForStorage();
                // Force the device selector to appear
                saveDevice.Update(new GameTime());
                TryLoadSettings();
                initialized = true;
            }
        }

        private void sharedSaveDevice_DeviceSelectorCanceled(object sender, SaveDeviceEventArgs e)
        {
            userCancelledSaveDeviceSelection = true;
            notifiedUserAboutStorageCancelled = true;
            ShowStorageDisabled();
        }

        public void PromptForStorage()
        {
            saveDevice.PromptForDevice();
        }

        public bool GetCharacterSaveFilenames(out string[] filenames)
        {
            bool successful = false;
            filenames = null;
#if WINDOWS
            try
            {
#endif
                if (saveDevice.IsReady)
                {
                    filenames = saveDevice.GetFiles(DATA_SAVE_DIR);
                    successful = true;
                }
#if WINDOWS
            }
            catch (Exception)
            {
            }
#endif
            return successful;
        }

        public bool GetAllPlayerData(out List<PlayerSaveData> saveDataList)
        {
            bool successful = false;
            saveDataList = new List<PlayerSaveData>();
#if WINDOWS
            try
            {
#endif
                if (saveDevice.IsReady)
                {
                    string[] filenames = saveDevice.GetFiles(DATA_SAVE_DIR);
                    PlayerSaveData saveData;
                    bool successfullyLoaded;
                    foreach (string filename in filenames)
                    {
                        successfullyLoaded = LoadPlayer(filename, out saveData);
                        if (successfullyLoaded)
                        {
                            saveDataList.Add(saveData);
                        }
                    }
                    successful = true;
                }
#if WINDOWS
            }
            catch (Exception)
            {
            }
#endif
            return successful;
        }

        public bool DeleteSavedGame(string characterName)
        {
            bool successful = false;
#if WINDOWS
            try
            {
#endif
                if (saveDevice.IsReady)
                {
                    string[] filenames = saveDevice.GetFiles(DATA_SAVE_DIR);
                    foreach (string filename in filenames)
                    {
                        if (filename.Equals(characterName))
                        {
                            saveDevice.Delete(DATA_SAVE_DIR, characterName);
                            successful = true;
                            break;
                        }
                    }
                }
#if WINDOWS
            }
            catch (Exception)
            {
            }
#endif
            return successful;
        }

        public bool SaveCurrentPlayer()
        {
            return SavePlayer(Singleton<SceneManager>.Instance.CurrentScene.Player, Singleton<SceneManager>.Instance.FloorNumber, Singleton<SceneManager>.Instance.MasterSeed);
        }

        //don't save demo trial characters
        public bool SavePlayer(Player player, int currentFloor, int seed)
        {
            if (TrialManager.Instance.IsTrial || SceneManager.Instance.IsTrialCampaign) return false;
            bool successful = false;
            PlayerSaveData saveData = new PlayerSaveData();
            saveData.Player = player;
            saveData.SaveFilename = player.Stats.PlayerChosenName;
            saveData.CurrentFloor = currentFloor;
            saveData.Seed = seed;
            saveData.SaveVersion = "1";
#if WINDOWS
            try
            {
#endif
            if (saveDevice.IsReady)
            {
                saveDevice.Save(DATA_SAVE_DIR, player.Stats.PlayerChosenName, delegate (System.IO.Stream stream)
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(PlayerSaveData));
                    serializer.Serialize(stream, saveData);

                });
                successful = true;
            }
#if WINDOWS
            }
            catch (Exception)
            {
            }
#endif
            if (!successful) { storageErrorOccurred = true; }
            return successful;
        }

        public bool LoadPlayer(string fileName, out PlayerSaveData saveData)
        {
            bool successful = false;
            saveData = null;
#if WINDOWS
            try
            {
#endif
                if (saveDevice.IsReady)
                {
                    PlayerSaveData loadedData = null;
                    saveDevice.Load(DATA_SAVE_DIR, fileName, delegate (System.IO.Stream stream)
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(PlayerSaveData));
                        loadedData = (PlayerSaveData)serializer.Deserialize(stream);//load the data
                        loadedData.SaveFilename = fileName;
                    });
                    saveData = loadedData;
                    successful = true;
                }
#if WINDOWS
            }
            catch (Exception)
            {
            }
#endif
            return successful;
        }

        public void LoadSettings()
        {
            bool successful = false;
#if WINDOWS
            try
            {
#endif
                if (saveDevice.IsReady)
                {
                    saveDevice.Load(DATA_SAVE_DIR, SETTINGS_FILENAME, delegate (System.IO.Stream stream)
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(UserSettings));
                        userSettings = (UserSettings)serializer.Deserialize(stream);//load the data
                    });
                    successful = true;
                }
#if WINDOWS
            }
            catch (Exception)
            {
            }
#endif
            if (!successful || this.UserSettings == null) { userSettings = new UserSettings(); }
        }

        public void SaveSettings()
        {
            bool successful = false;

            //expose the current settings
            UserSettings.Bindings = InputManager.Instance.Bindings;

#if WINDOWS
            try
            {
#endif
                if (saveDevice.IsReady)
                {
                    saveDevice.Save(DATA_SAVE_DIR, SETTINGS_FILENAME, delegate (System.IO.Stream stream)
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(UserSettings));
                        serializer.Serialize(stream, this.UserSettings);

                    });
                    successful = true;
                }
#if WINDOWS
            }
            catch (Exception)
            {
            }
#endif
            if (!successful) { storageErrorOccurred = true; }
        }

        public void Update(GameTime gameTime)
        {
            saveDevice.Update(gameTime);
            if (!loadedSettings)
                TryLoadSettings();

            if (userCancelledSaveDeviceSelection && !notifiedUserAboutStorageCancelled)
            {
                ShowStorageDisabled();
                return;
            }
            if (storageErrorOccurred && !notifiedUserAboutStorageError)
            {
                ShowStorageError();
            }
        }

        private void TryLoadSettings()
        {
            if (!loadedSettings)
            {
                if (saveDevice.IsReady || userCancelledSaveDeviceSelection)
                {
                    LoadSettings();
                    loadedSettings = true;
                    AudioManager.Instance.UpdateVolume();
                    InputManager.Instance.Bindings = userSettings.Bindings;
                }
            }
        }

        protected void ShowStorageError()
        {
        }

        protected void ShowStorageDisabled()
        {
        }
    }
}
