/*
 * Stands in for the EasyStorage library (save devices over XNA's storage containers). As on a
 * Windows PC with one drive, prompting for a device selects the one folder on this machine:
 * $ZOM_SAVE_DIR if set, else ZomGame under the user's local application data. Each container
 * name is a subfolder of it, and each file is a plain file in that subfolder.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;

namespace EasyStorage
{
    public delegate void FileAction(Stream stream);

    public enum SaveDeviceEventResponse
    {
        Nothing
    }

    public class SaveDeviceEventArgs : EventArgs
    {
        public SaveDeviceEventResponse Response { get; set; }
    }

    public class SaveDevice
    {
        private string rootDirectory;

        // Never raised: there is no selector to cancel and the folder cannot be unplugged.
        public event EventHandler<SaveDeviceEventArgs> DeviceSelectorCanceled;
        public event EventHandler<SaveDeviceEventArgs> DeviceDisconnected;

        public bool IsReady
        {
            get { return rootDirectory != null; }
        }

        public void PromptForDevice()
        {
            rootDirectory = Environment.GetEnvironmentVariable("ZOM_SAVE_DIR");
            if (string.IsNullOrEmpty(rootDirectory))
                rootDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ZomGame");
        }

        // The device is chosen in PromptForDevice, so there is nothing to poll.
        public void Update(GameTime gameTime)
        {
        }

        /// <summary>Names (without folder) of the files in the container.</summary>
        public string[] GetFiles(string containerName)
        {
            string dir = Path.Combine(rootDirectory, containerName);
            if (!Directory.Exists(dir))
                return new string[0];
            string[] files = Directory.GetFiles(dir);
            for (int i = 0; i < files.Length; i++)
                files[i] = Path.GetFileName(files[i]);
            return files;
        }

        public void Save(string containerName, string fileName, FileAction saveAction)
        {
            string dir = Path.Combine(rootDirectory, containerName);
            Directory.CreateDirectory(dir);
            using (FileStream stream = File.Create(Path.Combine(dir, fileName)))
            {
                saveAction(stream);
            }
        }

        public void Load(string containerName, string fileName, FileAction loadAction)
        {
            using (FileStream stream = File.OpenRead(Path.Combine(rootDirectory, containerName, fileName)))
            {
                loadAction(stream);
            }
        }

        public void Delete(string containerName, string fileName)
        {
            File.Delete(Path.Combine(rootDirectory, containerName, fileName));
        }
    }

    /// <summary>The one device every player shares.</summary>
    public class SharedSaveDevice : SaveDevice
    {
    }
}
