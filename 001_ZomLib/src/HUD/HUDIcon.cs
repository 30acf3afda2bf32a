/*
 * Draws one texture region scaled to fill the container's size.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace HUD
{
	public class HUDIcon: HUDContainer
	{
		protected Rectangle sourceRect;
		public Texture2D Texture;
		public Rectangle SourceRectangle
		{
			get
			{
				return this.sourceRect;
			}
			// Size must already be set, because the scale is fixed here. A 64-pixel region in a
			// 32-pixel icon gets a scale of 0.5 and a 32-pixel origin.
			set
			{
				this.sourceRect = value;
				this.origin = new Vector2(sourceRect.Width / 2, sourceRect.Height / 2);
				this.scale = new Vector2(this.Size.X / sourceRect.Width, this.Size.Y / sourceRect.Height);
			}
		}
		protected Vector2 origin;
		protected Vector2 scale;

		public HUDIcon(Vector2 size) : base(size)
		{
			this.Tint = Color.White;
		}

		public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
		{
			base.Draw(gameTime, spriteBatch);

			if (Visible)
				spriteBatch.Draw(this.Texture, Position + origin * scale, sourceRect, Tint, 0, origin, scale, SpriteEffects.None, 0);
		}
	}
}
