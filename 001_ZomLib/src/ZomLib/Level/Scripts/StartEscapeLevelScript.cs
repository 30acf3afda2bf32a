/*
 * Plays a scripted alarm at the start of a level: a red screen strobe with a looping klaxon, then
 * a voice line two seconds in. Twenty seconds after that line finishes a repeat demand plays, and
 * three seconds after the repeat ends the strobe and klaxon stop. Each step is chained through
 * scene timers and talking-head completion callbacks. OnLevelLoad must run first because every
 * step reads Scene.
 */
using System;
using ZomLib.Level;
using Core;
using ZomLib.Weapons;
using ZomLib.HUD;
using Microsoft.Xna.Framework;
using ZomLib.Audio;
using GameStateManagement;
using Microsoft.Xna.Framework.Content;

namespace ZomLib.Level.Scripts
{
	public class StartEscapeLevelScript : LevelScript
	{
		protected static float KLAXON_RATE = 1.5f;

		#region Fields

		protected Timer klaxonTimer;
		protected bool klaxonEnabled;

		protected bool firstUpdate = true;

		#endregion

		#region Constructor

		public StartEscapeLevelScript()
		{
		}

		#endregion

		#region LevelScript Overrides

		public override void Update(GameTime gameTime)
		{
			// The flag makes the sequence start only once, on the first update after load.
			if (firstUpdate)
			{
				firstUpdate = false;
				PlaySiren();

				Scene.Timers.Create(2, false, delay =>
				{
					StartTalkingHead();
				});
			}
		}

		private void StartTalkingHead()
		{
			ScreenManager.Instance.HudManager.TalkingHead.PlayMessage("Don't let him escape! Stop him! Kill him! And turn off that siren!", new Action<TalkingHeadPanel>(OnTalkingHeadComplete));
		}

		private void PlaySiren()
		{
			Scene.EffectsManager.StartScreenStrobe(Color.Red * 0.4f, 1.0f);
			klaxonEnabled = true;
			Klaxon();
		}

		protected void Klaxon()
		{
			// Stopping any pending timer first keeps only one klaxon loop alive.
			if (klaxonTimer != null)
			{
				klaxonTimer.Stop();
				klaxonTimer = null;
			}

			klaxonTimer = Scene.Timers.Create(KLAXON_RATE, false, complete =>
			{
				klaxonTimer = null;
				// Clearing klaxonEnabled ends the loop at its next tick, at most 1.5 seconds
				// later, without stopping the timer; the first cue plays 1.5 seconds after the
				// siren starts.
				if (klaxonEnabled)
				{
					AudioManager.Instance.PlayCue("klaxon");
					Klaxon();
				}
			});
		}

		private void OnTalkingHeadComplete(TalkingHeadPanel talkingHead)
		{
			Scene.Timers.Create(20, false, delay =>
			{
				ScreenManager.Instance.HudManager.TalkingHead.PlayMessage("I said turn off that siren!", new Action<TalkingHeadPanel>(OnTalkingHeadComplete2));
			});
		}

		private void OnTalkingHeadComplete2(TalkingHeadPanel talkingHead)
		{
			Scene.Timers.Create(3, false, delay =>
			{
				Scene.EffectsManager.StopScreenStrobe();
				klaxonEnabled = false;
			});
		}

		public override void OnLevelLoad()
		{
			Scene = SceneManager.Instance.CurrentScene;
			Map = Scene.Map;
			Player = Scene.Player;
			Content = ScreenManager.Instance.Game.Content;
		}

		#endregion
	}
}
