/*
 * Debug menu entry that draws its label in the screen manager's TweakerFont inside a contrasting
 * box, sizes itself from that font rather than the base font choice, and accepts repeated presses
 * while selected.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ZomLib;

namespace GameStateManagement
{
	/// <summary>
	/// A class that represents a debug menu entry for tweaking purposes.
	/// Uses Tweaker.Tweakable to handle the serialization and deserialization of data.
	/// </summary>
	internal class TweakerMenuEntry : MenuEntry
	{
		private Tweaker.Tweakable tweakable;

		/// <summary>
		/// Gets or sets the tweakable associated with this MenuEntry.
		/// Note that a MenuEntry is capable of switching its Tweakable
		/// and reusing the same MenuEntry instance.
		/// </summary>
		public Tweaker.Tweakable Tweakable
		{
			get { return tweakable; }
			private set { tweakable = value; }
		}

		/// <summary>
        /// Constructs a new menu entry with the specified text and tweakable.
        /// </summary>
		public TweakerMenuEntry(string text, Tweaker.Tweakable tweakable)
			: base(text)
        {
			Tweakable = tweakable;
			// Accepts every new press while selected, not only on the frame the entry becomes
			// selected.
			this.AcceptNewButtonPressesOnly = false;
        }

		public override void Draw(MenuScreen screen, bool isSelected, GameTime gameTime)
		{
			// Selected entries invert to white text on a black box; the others show black text on
			// white.
			Color color = isSelected ? Color.White : Color.Black;
			float pulsate = 1;
			color = new Color(color.R, color.G, color.B, screen.TransitionAlpha);

			// Draw text, centered on the middle of each line.
			ScreenManager screenManager = screen.ScreenManager;
			SpriteBatch spriteBatch = screenManager.SpriteBatch;
			SpriteFont font = screenManager.TweakerFont;
			Vector2 origin = new Vector2(0, font.LineSpacing / 2);
			
			Vector2 sizeText = font.MeasureString(text);
			// The box extends 5 pixels left and right of the text, starts 8 above Position and is
			// 5 pixels shorter than the measured text.
			spriteBatch.Draw(screenManager.BlankTexture,
				new Rectangle((int)position.X - 5, (int)position.Y - 8, (int)sizeText.X + 10, (int)sizeText.Y - 5),
				isSelected ? Color.Black : Color.White);

			spriteBatch.DrawString(font, text, position, color,
									0, origin, pulsate, SpriteEffects.None, 0);
		}

		public override int GetHeight(MenuScreen screen)
		{
			// Uses line spacing instead of measuring Text, so the height ignores any extra lines.
			return screen.ScreenManager.TweakerFont.LineSpacing;
		}
		public override int GetWidth(MenuScreen screen)
		{
			return (int)screen.ScreenManager.TweakerFont.MeasureString(this.Text).X;
		}
	}
}
