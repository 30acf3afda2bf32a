/*
 * Drives the finale escape. On entry it stops the music, places an activatable escape trigger on
 * the map, and starts a chain of talking-head lines. Each line's completion callback starts the
 * next line, sometimes after a timer delay. The last callback starts the escape music, a red
 * screen strobe with a repeating klaxon, a HUD countdown and periodic random camera shakes, and it
 * unlocks the final door. Reaching the trigger stops the siren, finishes the campaign and loads
 * the end screen; if the countdown runs out first, the screen fades to dark red and the same floor
 * reloads.
 */
using System;
using Microsoft.Xna.Framework;
using FarseerPhysics.Factories;
using Core;
using GameStateManagement;
using ZomLib.Audio;
using ZomLib.Effects;
using ZomLib.HUD;
using ZomLib.Level.Props;
using ZomLib.Screens;
using Tweaker;

namespace ZomLib.Level.Scripts.EndGame
{
    public class StateEscape : ScriptState
    {

        protected static float TRIGGER_SIZE = 4f;

        /// <summary>
        /// Passed unchanged to CountdownDisplay.StartTimer when the last dialogue line finishes.
        /// </summary>
        protected static float COUNTDOWN_TIME = 60000f;

        /// <summary>
        /// Interval of the repeating shake timer; it is read once when that timer is created, so
        /// tweaking it afterwards does not change a timer that is already running.
        /// </summary>
        [TweakFloat(0.1f, 2f)]
        protected static float SHAKE_FREQUENCY = 0.5f;

        /// <summary>
        /// Upper limit on each shake's duration; each shake gets a random fraction of it.
        /// </summary>
        [TweakFloat(0.1f, 1f)]
        protected static float SHAKE_DURATION = 0.75f;

        /// <summary>
        /// Delay between klaxon cues while klaxonEnabled is true.
        /// </summary>
        protected static float KLAXON_RATE = 1.5f;

        #region attributes

        protected Trigger endGameTrigger;
        /// <summary>
        /// The pending klaxon timer, or null; Klaxon stops any existing one before scheduling, so
        /// at most one is pending.
        /// </summary>
        protected Timer klaxonTimer;

        /// <summary>
        /// Checked each time a klaxon timer fires; clearing it ends the loop after the pending
        /// timer runs out, without another cue.
        /// </summary>
        protected bool klaxonEnabled;

        #endregion

        public StateEscape(LevelScript script) :
            base(script)
        {
        }

        public override void Update(GameTime gameTime)
        {
        }


        public override void OnEnter()
        {
            Singleton<AudioManager>.Instance.StopMusic();

            ScreenManager.Instance.HudManager.TalkingHead.PlayMessage("GLFGHR!!!", OnDie1Complete);

            Vector2 endGameTriggerPosition = script.Map.GetWorldPositionFromCell(76, 4);
            // Square fixture with sides of TRIGGER_SIZE, centred on map cell (76, 4) in the
            // current scene's world.
            endGameTrigger = new Trigger(FixtureFactory.CreateRectangle(Core.Singleton<SceneManager>.Instance.CurrentScene.World,
                TRIGGER_SIZE, TRIGGER_SIZE, 1f, endGameTriggerPosition));
            endGameTrigger.Activatable = true;
            endGameTrigger.OnActivate += OnEndGameActivate;
            endGameTrigger.ShowCallout = true;
            endGameTrigger.RenderDimensions = new Vector2(TRIGGER_SIZE);
            endGameTrigger.SpriteSheetIndexName = "escape_trigger";
            // Gives the fixture no collision category, so no fixture's collision mask matches it.
            endGameTrigger.Fixture.CollisionFilter.CollisionCategories = FarseerPhysics.Dynamics.Category.None;
            endGameTrigger.Name = "ESCAPE!";
            endGameTrigger.MinimapIconName = "stair_down_64_64_icon";
            endGameTrigger.SortValue = -15000;
            endGameTrigger.LoadContent(script.Content);
            // Registered in the map's prop list alongside the level's other props.
            script.Map.PropList.Add(((Prop)endGameTrigger));
        }

        /// <summary>
        /// Reschedules itself: each time the timer fires it plays the klaxon cue and calls Klaxon
        /// again, giving one cue every KLAXON_RATE until klaxonEnabled goes false. Any pending
        /// timer is stopped first, so two calls never start two loops.
        /// </summary>
        protected void Klaxon()
        {
            if (klaxonTimer != null)
            {
                klaxonTimer.Stop();
                klaxonTimer = null;
            }

            klaxonTimer = script.Scene.Timers.Create(KLAXON_RATE, false, complete =>
            {
                // Cleared before the flag check, so an ended loop leaves no reference to a
                // finished timer.
                klaxonTimer = null;
                if (klaxonEnabled == true)
                {
                    Singleton<AudioManager>.Instance.PlayCue("klaxon");
                    Klaxon();
                }
            });
        }

        private void PlaySiren()
        {
            script.Scene.EffectsManager.StartScreenStrobe(Color.Red * 0.4f, 1f);
            klaxonEnabled = true;
            // The first cue plays one KLAXON_RATE after the siren starts, not at once.
            Klaxon();
        }

        private void StopSiren()
        {
            script.Scene.EffectsManager.StopScreenStrobe();
            // The strobe stops at once, but the klaxon stops only when the pending timer fires and
            // finds the flag cleared.
            klaxonEnabled = false;
        }

        private void OnEndGameActivate(object sender, EventArgs e)
        {
            StopSiren();
            Singleton<AudioManager>.Instance.StopMusic();
            Singleton<SceneManager>.Instance.FinishCampaign();
            // Passes both player names to the end screen and shows it through the loading screen.
            LoadingScreen.Load(ScreenManager.Instance, false, false, null, new GameScreen[] { new EndGameScreen(script.Player.Stats.PlayerGivenName, script.Player.Stats.PlayerChosenName) });
        }

        private void OnDie1Complete(TalkingHeadPanel talkingHead)
        {
            ScreenManager.Instance.HudManager.TalkingHead.PlayMessage("HNNNNGR!!!", OnDie2Complete);
        }

        private void OnDie2Complete(TalkingHeadPanel talkingHead)
        {
            ScreenManager.Instance.HudManager.TalkingHead.PlayMessage("MNGRR!...!...", OnDie3Complete);
        }

        private void OnDie3Complete(TalkingHeadPanel talkingHead)
        {
            // The pauses between the later lines are 5, 3 and 6 on the scene timers, one after
            // each of the third, fourth and fifth lines.
            script.Scene.Timers.Create(5f, false, doorDelay =>
            {
                ScreenManager.Instance.HudManager.TalkingHead.PlayMessage(string.Format("... {0} ...", script.Player.Stats.PlayerGivenName), OnDie4Complete);
            });
        }

        private void OnDie4Complete(TalkingHeadPanel talkingHead)
        {
            script.Scene.Timers.Create(3f, false, doorDelay =>
            {
                ScreenManager.Instance.HudManager.TalkingHead.PlayMessage("...you forgot one thing...", OnDie5Complete);
            });
        }

        private void OnDie5Complete(TalkingHeadPanel talkingHead)
        {
            script.Scene.Timers.Create(6f, false, doorDelay =>
            {
                ScreenManager.Instance.HudManager.TalkingHead.PlayMessage("...evil lairs ALWAYS have a self-destruct button!", OnDie6Complete);
            });
        }

        private void OnDie6Complete(TalkingHeadPanel talkingHead)
        {
            Singleton<AudioManager>.Instance.PlayMusic("music_escape", false);
            PlaySiren();
            ScreenManager.Instance.HudManager.CountdownDisplay.Visible = true;
            ScreenManager.Instance.HudManager.CountdownDisplay.OnTimeout += OnTimerExpire;
            ScreenManager.Instance.HudManager.CountdownDisplay.StartTimer(COUNTDOWN_TIME);

            // Repeating timer: every SHAKE_FREQUENCY it adds a shake with a random strength in [0,
            // 1) and a random duration in [0, SHAKE_DURATION).
            script.Scene.Timers.Create(SHAKE_FREQUENCY, true, shake => script.Scene.EffectsManager.AddCameraShake((float)script.Scene.Rand.NextDouble(), ((float)script.Scene.Rand.NextDouble()) * SHAKE_DURATION));

            ((FinalBossLevelScript)script).FinalDoor.Unlock();
        }

        /// <summary>
        /// Fades the screen to dark red over 2, then reloads the same floor after 4 on the scene
        /// timers.
        /// </summary>
        public void OnTimerExpire(object sender, EventArgs e)
        {
            script.Scene.EffectsManager.StopScreenStrobe();
            script.Scene.EffectsManager.FadeToColor(Color.DarkRed, 2f);
            script.Scene.Timers.Create(4f, false, timesUp => Singleton<SceneManager>.Instance.LoadSameFloor());
        }
    }
}
