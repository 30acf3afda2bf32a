/*
 * Shows a red, centred countdown on the HUD that runs down in game time from a value given in
 * milliseconds and raises OnTimeout once when it reaches zero. StartTimer sets and starts the
 * clock, PauseTimer freezes it, and Update ticks it and rewrites the text each frame while it is
 * running.
 */
using System;
using System.Linq;
using Core;
using GameStateManagement;
using HUD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ZomDataTypes;
using ZomLib.Level;
using ZomLib.Weapons;
using ZomLib.Input;

namespace ZomLib.HUD
{
	public class CountdownDisplay : HUDComponent
	{
		#region Constants

		protected static Vector2 CONTAINER_PADDING = new Vector2(4);
		protected static float BORDER_THICKNESS = 2;
		protected static float THIN_BORDER_THICKNESS = 1;
		protected static Vector2 DROP_SHADOW_OFFSET = new Vector2(4);

		#endregion

		#region Fields

		protected HUDText timerText;
		protected TimeSpan currentTime;
		protected bool running;

		#endregion

		#region Events

		public event EventHandler OnTimeout;

		#endregion

		public CountdownDisplay(HUDManager hudManager)
			: base(hudManager, new Vector2(550.0f, 100.0f), false)
		{
		}

		public override void LoadContent(ContentManager content)
		{
			running = false;

			timerText = HUDUtil.CreateText(ScreenManager.Instance.HudManager.HudFont48, 9);
			timerText.TextAlignment = HUDText.TextAlignmentEnum.Center;
			timerText.Tint = Color.Red;
			timerText.Append("00:00:000");
			timerText.AutoTextAlignment = false;
			AddElement(timerText, new AlignmentConstraints
			   {
				   AlignmentType = Alignment.Center,
				   AllowOutsideSafeArea = true
			   });
		}

		/// <summary>
		/// Restarts from the given value; calling it again mid-count replaces the remaining time.
		/// </summary>
		public void StartTimer(float milliseconds)
		{
			currentTime = TimeSpan.FromMilliseconds(milliseconds);
			running = true;
		}

		public void PauseTimer()
		{
			running = false;
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);

			if (running)
			{
				currentTime = currentTime.Subtract(gameTime.ElapsedGameTime);
				// Overshoot is clamped to zero and running is cleared before the event fires, so
				// OnTimeout fires only once and the last text shows 00:00:000; a handler may call
				// StartTimer to run it again.
				if (currentTime.TotalMilliseconds <= 0)
				{
					running = false;
					currentTime = TimeSpan.Zero;
					if (OnTimeout != null) OnTimeout(this, EventArgs.Empty);
				}

				timerText.ClearString();
				// The text only changes while running, so a paused clock keeps its last value;
				// e.g. 90,500 ms shows 01:30:500.
				timerText.Append(String.Format("{0:00}:{1:00}:{2:000}", currentTime.Minutes, currentTime.Seconds, currentTime.Milliseconds));
				// Lay out again after the text changes so it stays centred.
				Layout();
			}
		}

		public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
		{
			base.Draw(gameTime, spriteBatch);
		}
	}
}
