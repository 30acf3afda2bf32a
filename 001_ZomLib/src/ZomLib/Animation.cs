/*
 * Plays frame-by-frame animations from named frames on a sprite sheet. SpriteSheetAnimation holds
 * a copy of the frame names, the seconds per frame and whether playback loops.
 * SpriteSheetAnimationPlayer keeps the elapsed time of whichever animation it was last given.
 * Update turns that elapsed time into a frame index, and Draw looks up that frame's rectangle to
 * draw it from the sheet texture.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SpriteSheetRuntime;

namespace ZomLib
{
	public class SpriteSheetAnimationPlayer
	{
		protected SpriteSheetAnimation animation;
		protected int currentFrameIndex;
		protected float currentFrameTime;

		public Vector2 Scale;
		public bool IsComplete;

		public SpriteSheetAnimationPlayer()
		{}

		/// <summary>
		/// Returns false and keeps the current timing when the same animation is asked for again
		/// while it is still running; otherwise it restarts. A negative start time places playback
		/// at TotalTime, the end of the animation.
		/// </summary>
		public bool PlayAnimation(SpriteSheetAnimation animation, int frameIndex, float currentFrameTime)
		{
			if (this.animation == animation && !IsComplete)
				return false;

			this.animation = animation;
			this.currentFrameIndex = frameIndex;
			this.currentFrameTime = currentFrameTime;

			if (currentFrameTime < 0.0f)
				this.currentFrameTime = animation.TotalTime;

			IsComplete = false;

			return true;
		}

		public void Update( GameTime gameTime )
		{
			if( animation != null )
			{
				currentFrameTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

				// Looping wraps the time. For example, two frames at 0.3 s give a TotalTime of
				// 0.6, so a time of 0.7 becomes 0.1, which is frame 0.
				if( animation.IsLooping )
					currentFrameTime = currentFrameTime % animation.TotalTime;

				// A non-looping animation past its end keeps the last index it computed and is
				// only flagged complete.
				if( currentFrameTime < animation.TotalTime )
					currentFrameIndex = (int)( currentFrameTime / ( animation.FrameTime ) );
				else
					IsComplete = true;
			}
		}


		public void Draw( GameTime gameTime, SpriteBatch spriteBatch, Vector2 position, float rotation, SpriteEffects spriteEffects, Color tint )
		{
			Rectangle sourceRectangle = animation.GetFrameRectangle( currentFrameIndex );
			// Integer division gives the frame's centre as the default pivot.
			Vector2 origin = new Vector2( sourceRectangle.Width / 2, sourceRectangle.Height / 2 );

			Draw( gameTime, spriteBatch, position, rotation, origin, spriteEffects, tint );
		}

		public void Draw( GameTime gameTime, SpriteBatch spriteBatch, Vector2 position, float rotation, Vector2 origin, SpriteEffects spriteEffects, Color tint )
		{
			Rectangle sourceRectangle = animation.GetFrameRectangle( currentFrameIndex );

			spriteBatch.Draw( animation.SpriteSheet.Texture, position, sourceRectangle, tint, rotation, origin, Scale, spriteEffects, 0f );
		}

		/// <summary>
		/// Only the index is cleared; the elapsed time and IsComplete are kept, so the next Update
		/// recomputes the frame from the time.
		/// </summary>
		internal void Reset()
		{
			currentFrameIndex = 0;
		}
	}

	public class SpriteSheetAnimation
	{
		public SpriteSheet SpriteSheet;
		public float FrameTime;
		public float TotalTime;
		public bool IsLooping;
		protected List<string> frameNames;

		public int NumFrames { get { return frameNames.Count; } }

		public SpriteSheetAnimation( SpriteSheet spriteSheet, List<string> frameNames, float frameTime, bool loop )
		{
			this.SpriteSheet = spriteSheet;

			this.frameNames = new List<string>();
			foreach( string s in frameNames )
				this.frameNames.Add( s );

			this.FrameTime = frameTime;
			this.IsLooping = loop;

			// The total length is frames times frame time, from the caller's list, which has the
			// same count as the copy.
			this.TotalTime = frameTime * frameNames.Count;
		}

		public Rectangle GetFrameRectangle( int frameIndex )
		{
			return SpriteSheet.SourceRectangle( frameNames[frameIndex] );
		}
	}
}
