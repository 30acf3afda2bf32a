/*
 * Holds the player's audio, graphics and control preferences. The constructor sets the defaults.
 */
#region using statements

using Microsoft.Xna.Framework;
using Core;
using ZomLib.Input;

#endregion

namespace ZomLib
{
    public class UserSettings
    {
        public float MusicVolume { get; set; }
        public float SfxVolume { get; set; }
        public bool RumbleEnabled { get; set; }
        public bool HasPlayedTutorial { get; set; }

        //Graphics settings
        public bool FullScreen { get; set; }
        public bool UseHiDef { get; set; }

        //Shadows
        public bool UseSmoothShadows { get; set; }

        public Point Resolution { get; set; }

        public ControlsModeEnum ControlsMode { get; set; }
        /// <summary>
        /// Maps each InputAction to its Binding; the defaults come from
        /// InputManager.CreateDefaultBindings.
        /// </summary>
        public SerializableDictionary<InputAction, Binding> Bindings { get; set; }
        public float MouseSensitivity { get; set; }

        public UserSettings()
        {
            // Defaults: music volume 0.7, full-volume effects, rumble on, full screen at 1280x720,
            // HiDef and smooth shadows on, keyboard controls, and mouse sensitivity 1.
            this.MusicVolume = 0.7f;
            this.SfxVolume = 1.0f;
            this.RumbleEnabled = true;
            this.HasPlayedTutorial = false;
            this.FullScreen = true;
            this.UseHiDef = true;
            this.UseSmoothShadows = true;
            this.Resolution = new Point(1280, 720);
            this.ControlsMode = ControlsModeEnum.Keyboard;
            this.Bindings = InputManager.CreateDefaultBindings();
            this.MouseSensitivity = 1;
        }
    }
}
