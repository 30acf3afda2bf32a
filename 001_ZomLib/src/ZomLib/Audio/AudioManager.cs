/*
 * A singleton game component that loads the XACT audio engine, sound bank and wave bank, and plays
 * one-shot cues, 3D-positioned cues and one music cue at a time. Game must be set before
 * Initialize, which loads the banks, applies the saved volume settings and creates the listener,
 * and does so only once. Each Update moves the listener to the camera and advances the audio
 * engine only while the game window is active. When the game is deactivated or reactivated, the
 * current song is paused or resumed.
 */
using System;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Core;

namespace ZomLib.Audio
{
    public class AudioManager : Singleton<AudioManager>, IGameComponent, IUpdateable
    {
        /// <summary>
        /// These files are opened from these paths by the XACT constructors, not through a
        /// ContentManager.
        /// </summary>
        private static readonly string AUDIO_ENGINE_SETTINGS = "Content\\audio\\zomAudio.xgs";
        private static readonly string SOUND_BANK_FILE = "Content\\audio\\sb.xsb";
        private static readonly string WAVE_BANK_FILE = "Content\\audio\\wb.xwb";

        protected string musicDirectory;
        protected string sfxDirectory;

        protected AudioEngine audioEngine;
        protected WaveBank waveBank;
        protected SoundBank soundBank;
        protected AudioCategory musicCategory;
        protected AudioCategory sfxCategory;

        protected AudioListener listener;

        protected bool initialized = false;

        public event EventHandler<EventArgs> EnabledChanged;

        public event EventHandler<EventArgs> UpdateOrderChanged;

        public bool Enabled { get; set; }

        public int UpdateOrder { get; set; }

        protected Game game;
        public Game Game
        {
            get
            {
                return game;
            }
            set
            {
                // Setting Game subscribes the pause and resume handlers. It must be set before
                // Initialize, which reads Game.Content.
                game = value;
                game.Deactivated += new EventHandler<EventArgs>(game_Deactivated);
                game.Activated += new EventHandler<EventArgs>(game_Activated);
            }
        }

        protected float globalSFXVolumeModifier = 1;

        public bool SoundEnabled { get; set; }
        public bool MusicEnabled { get; set; }

        public AudioManager()
        {

        }

        public virtual void Initialize()
        {
            // The flag makes repeat calls do nothing, so the banks and the listener are created
            // only once.
            if (!initialized)
            {
                SoundEnabled = true;
                MusicEnabled = false;
                Enabled = true;

                LoadContent(this.Game.Content);

                // Created after LoadContent, and it must exist before any 3D cue or Update runs.
                listener = new AudioListener();

                initialized = true;
            }
        }

        public Cue CurrentSongCue { get; protected set; }

        public virtual void LoadContent(ContentManager content)
        {
            this.audioEngine = new AudioEngine(AUDIO_ENGINE_SETTINGS);
            soundBank = new SoundBank(audioEngine, SOUND_BANK_FILE);
            waveBank = new WaveBank(audioEngine, WAVE_BANK_FILE);

            // Volume is set per XACT category, so the volume setters affect every cue in "Music"
            // or "Default".
            musicCategory = audioEngine.GetCategory("Music");
            sfxCategory = audioEngine.GetCategory("Default");

            // Must run after the categories above are fetched, because the setters use them.
            UpdateVolume();
        }

        void game_Activated(object sender, EventArgs e)
        {
            if (CurrentSongCue != null)
                CurrentSongCue.Resume();
        }

        void game_Deactivated(object sender, EventArgs e)
        {
            if (CurrentSongCue != null)
                CurrentSongCue.Pause();
        }

        public Cue PlayCue(string name)
        {
            Cue cue = null;
            // A null or empty name plays nothing and returns null.
            if (name != null && name.Length > 0)
            {
                cue = soundBank.GetCue(name);
                cue.Play();
            }

            return cue;
        }

        public Cue PlayCue(string name, Vector2 position)
        {
            // The 2D position becomes an emitter at Z = 10 while the listener sits at Z = 0, so a
            // sound directly under the camera still has some distance. Example: (5, 3) becomes (5,
            // 3, 10).
            return PlayCue(name, new AudioEmitter() { Position = new Vector3(position, 10) });
        }

        public Cue PlayCue(string name, AudioEmitter emitter)
        {
            Cue cue = null;
            if (name != null && name.Length > 0  && emitter != null)
            {
                cue = soundBank.GetCue(name);
                if (cue != null)
                {
                    // Apply3D is done before Play, so the cue starts at the right position.
                    cue.Apply3D(listener, emitter);
                    cue.Play();
                }
            }

            return cue;
        }

        public virtual void PlayMusic(string name, bool restart)
        {
            Cue cue = null;
            if (name != null && name.Length > 0)
            {
                // A new cue is fetched and played only when restart is set, no song
                // is current, or a different song is current. Otherwise the current song keeps
                // playing and stays current.
                if(restart || CurrentSongCue == null || !CurrentSongCue.Name.Equals(name))
                {
                    if (CurrentSongCue != null)
                        CurrentSongCue.Stop(AudioStopOptions.AsAuthored);
                    cue = soundBank.GetCue(name);
                    cue.Play();
                }
                else
                    cue = CurrentSongCue;
            }

            CurrentSongCue = cue;
        }

        public virtual void StopMusic()
        {
            if (CurrentSongCue != null)
            {
                // AsAuthored lets the cue end the way its XACT authoring sets, instead of cutting
                // off at once.
                CurrentSongCue.Stop(AudioStopOptions.AsAuthored);
                CurrentSongCue = null;
            }
        }

        public virtual void SetMusicVolume(float vol)
        {
            // Keeps the value between just above zero and 1. Example: 1.5 is set as 1, and -0.2 as
            // 0.000001. The same clamp is used for SFX below.
            musicCategory.SetVolume(MathHelper.Clamp(vol, 0.000001f, 1f));
        }

        public virtual void SetSFXVolume(float vol)
        {
            sfxCategory.SetVolume(MathHelper.Clamp(vol, 0.000001f, 1f));
        }

        public void UpdateVolume()
        {
            UserSettings settings = SaveManager.Instance.UserSettings;
            // If no settings are loaded yet, the category volumes are left as they are.
            if (settings != null)
            {
                SetMusicVolume(settings.MusicVolume);
                SetSFXVolume(settings.SfxVolume);
            }
        }

        public virtual void Update(GameTime gameTime)
        {
            if (SceneManager.Instance.CameraMan != null)
            {
                // The camera's 2D position puts the listener at Z = 0, which pairs with emitters
                // placed at Z = 10.
                listener.Position = new Vector3(SceneManager.Instance.CameraMan.Position, 0);
            }

            // audioEngine.Update is skipped while the game window is inactive.
            if (Game.IsActive)
            {
                audioEngine.Update();
            }
        }
    }
}
