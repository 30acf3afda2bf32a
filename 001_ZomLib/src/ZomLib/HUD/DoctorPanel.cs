/*
 * Draws the villain's portrait panel: a still doctor image with a separate hand sprite that swings
 * back and forth, and a stream of green particles falling from a point on the image. Setup builds
 * both sprite elements, starts an endless chain of swing interpolations, and starts a
 * self-rearming timer that adds one particle each time. Update must be called every frame. It
 * applies the hand rotation and varies the particle gravity and the spawn interval. All offsets
 * are given in 1024-pixel art space and scaled by the panel height.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using GameStateManagement;
using SpriteSheetRuntime;
using HUD;
using Particles;

namespace ZomLib.HUD
{
	public class DoctorPanel : HUDContainer
	{
		/// <summary>
		/// Both offsets are in 1024-pixel art coordinates and are multiplied by scale before use.
		/// </summary>
		protected static Vector2 HAND_POSITION_OFFSET = new Vector2( -252f, 18f );
		protected static Vector2 PARTICLE_POSITION_OFFSET = new Vector2(520f, 664f);

		protected HUDSpriteAnimation doctorAnimationHUDElement;
		protected HUDSpriteAnimation doctorHandAnimationHUDElement;

		protected SpriteSheetAnimation doctorAnim;
		protected SpriteSheetAnimation doctorHandAnim;

		protected static float MAX_HAND_ROTATION = MathHelper.ToRadians( 8f );
		protected static float HAND_SPEED = 0.2f;
		protected static float ROTATION_OFFSET = MathHelper.ToRadians(-7);

		private float scale;

		/// <summary>
		/// The sign of the target flips after every swing, so the hand moves between plus and minus
		/// 8 degrees.
		/// </summary>
		protected float targetHandRotation = MAX_HAND_ROTATION;
		protected float currentHandRotation;

		protected ParticleSystem particleSystem;
		protected Core.Timer timer;

		protected float currentGravity = 75;
		/// <summary>
		/// Seconds between particle spawns, recomputed every Update and read each time the timer is
		/// armed again.
		/// </summary>
		protected float currentRate = 0.1f;

		public DoctorPanel( Vector2 size )
			: base( size )
		{
			Setup();
		}

		protected void Setup()
		{
			doctorAnimationHUDElement = new HUDSpriteAnimation( new Vector2( size.Y ) );
			doctorHandAnimationHUDElement = new HUDSpriteAnimation(new Vector2(size.Y / 2));
			// A panel 512 pixels tall gives a scale of 0.5, so the hand offset becomes (-126, 9).
			scale = size.Y / 1024f;

			doctorAnim = new SpriteSheetAnimation( ScreenManager.Instance.ScreenSpriteSheet, new List<string>() { "dr_odious_no_hand" }, 0.3f, true );
			doctorHandAnim = new SpriteSheetAnimation( ScreenManager.Instance.ScreenSpriteSheet, new List<string>() { "hand" }, 0.3f, true );

			AddElement( doctorAnimationHUDElement, new AlignmentConstraints() { AlignmentType = Alignment.Center } );
			AddElement( doctorHandAnimationHUDElement, new AlignmentConstraints() { AlignmentType = Alignment.Center } );

			doctorAnimationHUDElement.PlayAnimation( doctorAnim );
			doctorHandAnimationHUDElement.PlayAnimation( doctorHandAnim );

			ShakeFist();
			Layout();

			particleSystem = new ParticleSystem("DoctorSettings");
			particleSystem.LoadContent( ScreenManager.Instance.Game.Content, ScreenManager.Instance.ScreenSpriteSheet );

			ParticleTimer();
		}

		private void ShakeFist()
		{
			// Each swing takes HAND_SPEED with quadratic easing from the current angle. On
			// completion the target is reversed and the next swing starts, so the motion never
			// stops.
			ScreenManager.Instance.GlobalInterpolators.Create(currentHandRotation, targetHandRotation, HAND_SPEED, Core.InterpolatorScales.Quadratic, step =>
				{
				    currentHandRotation = step.Value;
				}
				,complete =>
				    {
				        targetHandRotation = -targetHandRotation;
				        ShakeFist();
				    }
			);
		}

		public override void Layout()
		{
			base.Layout();

			//adjust for asymmetry
			doctorHandAnimationHUDElement.SetPosition( doctorHandAnimationHUDElement.Position + HAND_POSITION_OFFSET * scale );
			// The pivot is a fixed pixel position on the hand art, around which Rotation turns it.
			doctorHandAnimationHUDElement.Origin = new Vector2(294, 321);
		}

		protected void ParticleTimer()
		{
			if (timer != null)
				timer = null;

			// The delay is fixed when the timer is armed. The callback adds one particle and arms
			// a new timer with whatever currentRate is then, giving a spawn every 0.1 to 0.5 s.
			timer = ScreenManager.Instance.GlobalTimers.Create(currentRate, false, tick =>
				{
					timer = null;
					AddParticles();
					ParticleTimer();
				}
			);
		}

		protected void AddParticles()
		{
			particleSystem.AddParticles(
				doctorAnimationHUDElement.Position + (PARTICLE_POSITION_OFFSET * scale),
				Vector2.UnitY,
				1,
				Color.Lime * 0.75f
			);
		}


		public void Update( GameTime gameTime )
		{
			doctorAnimationHUDElement.Update( gameTime );

			// The -7 degree offset shifts the swing range to between +1 and -15 degrees.
			doctorHandAnimationHUDElement.Rotation = currentHandRotation + ROTATION_OFFSET;	
			doctorHandAnimationHUDElement.Update( gameTime );

			//particles
			float seed = gameTime.TotalGameTime.Milliseconds;

			currentGravity = MathHelper.Lerp( 50, 75, (float) Math.Abs( Math.Sin( seed ) ) );
			currentRate = MathHelper.Lerp(0.1f, 0.5f, (float)Math.Abs(Math.Sin(seed)));

			particleSystem.settings.Gravity.Y = currentGravity;
			particleSystem.Update(gameTime);
		}

		public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
		{
			base.Draw(gameTime, spriteBatch);

			// Particles are drawn over the panel and only while it is visible, though Update keeps
			// simulating them.
			if (Visible)
				particleSystem.DrawParticles( spriteBatch );
		}
	}
}
