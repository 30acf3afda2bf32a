/*
 * Draws a solid rectangle at the element's position by stretching the sprite sheet's "blank"
 * region, tinted, with the element's size as the scale.
 */
namespace ZomLib.HUD
{
    using GameStateManagement;
    using global::HUD;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    public class HUDFilledQuad: HUDElement
    {
        protected Rectangle sourceRect;
        protected Vector2 origin;

        public HUDFilledQuad(Vector2 size)
            : base(size)
        {
            // A zero origin anchors the quad at its top-left corner, so Position + origin stays
            // equal to Position.
            origin = new Vector2(0.0f);
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Nothing is drawn when the element is hidden or fully transparent, which skips a draw
            // that would show nothing.
            if (Visible && Tint != Color.Transparent)
            {
                spriteBatch.Draw(
                    ScreenManager.Instance.ScreenSpriteSheet.Texture, 
                    Position + origin,
                    ScreenManager.Instance.ScreenSpriteSheet.SourceRectangle("blank"),
                    Tint,
                    0,
                    origin,
                    size,
                    SpriteEffects.None,
                    0);
            }
        }
    }
}
