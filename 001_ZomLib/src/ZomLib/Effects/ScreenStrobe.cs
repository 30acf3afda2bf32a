/*
 * Tints the whole back buffer with a colour that either pulses between transparent and a target
 * colour or fades in once and holds. A single scene interpolator drives currentColor along a
 * quadratic curve. While enabled, Draw paints a blank sprite stretched over the screen in that
 * colour.
 */
using Core;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ZomLib.Effects
{
	public class ScreenStrobe
	{
		protected Color startColor;
		protected Color targetColor;
		protected Color currentColor;
		protected float pulseRate;
		protected Interpolator interpolator;
		protected bool enabled;

		public ScreenStrobe()
		{
		}

		public void FadeToColor(Color color, float time)
		{
			StopStrobe();
			startColor = Color.Transparent;
			targetColor = color;
			pulseRate = time;
			Fade();
			enabled = true;
		}

		public void StartStrobe(Color color, float pulseRate)
		{
			startColor = Color.Transparent;
			targetColor = color;
			this.pulseRate = pulseRate;
			Strobe();
			enabled = true;
		}

		public void StopStrobe()
		{
			enabled = false;
			if (interpolator != null)
			{
				interpolator.Stop();
				interpolator = null;
			}
		}

		protected void Strobe()
		{
			// No new interpolator starts while one is running; the running one picks up changed
			// colours, because its callbacks read the fields.
			if (interpolator == null)
			{
				interpolator = SceneManager.Instance.CurrentScene.Interpolators.Create(0, 1, pulseRate, InterpolatorScales.Quadratic,
					step =>
					{
						currentColor = Color.Lerp(startColor, targetColor, step.Value);
					},
					complete =>
					{
						interpolator = null;
						// Swapping the ends and restarting makes each pulse run back the way it
						// came, e.g. transparent to red, then red to transparent, every pulseRate
						// seconds.
						Color temp = startColor;
						startColor = targetColor;
						targetColor = temp;
						Strobe();
					});
			}
		}

		protected void Fade()
		{
			if (interpolator == null)
			{
				interpolator = SceneManager.Instance.CurrentScene.Interpolators.Create(0, 1, pulseRate, InterpolatorScales.Quadratic,
					step =>
					{
						currentColor = Color.Lerp(startColor, targetColor, step.Value);
					},
					complete =>
					{
						// currentColor stays at the target, so the tint holds until StopStrobe.
						interpolator = null;
					});
			}
		}

		public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
		{
			if (enabled)
			{
				spriteBatch.Draw(ScreenManager.Instance.ScreenSpriteSheet.Texture, new Rectangle(0, 0, RenderManager.Instance.BackBufferWidth, RenderManager.Instance.BackBufferHeight), ScreenManager.Instance.ScreenSpriteSheet.SourceRectangle("blank"), currentColor);
			}
		}
	}
}
