/*
 * Builds a button as a horizontal stack of an icon cut from a texture region and a white caption
 * sized to its measured text. The size is computed statically before construction. Draw adds the
 * icon and then the caption on top of whatever the base container draws, and skips the icon when
 * it has no texture.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace HUD
{
    public class HUDButton : HUDStackContainer
    {
        public HUDIcon hudIcon;
        public HUDText hudText;

        public HUDIcon HUDIcon { get { return hudIcon; } }
        public HUDText HUDText { get { return hudText; } }
        public Rectangle SourceRectangle { get { return hudIcon.SourceRectangle; } set { hudIcon.SourceRectangle = value; } }

        public HUDButton(Vector2 buttonSize, SpriteFont font, string text, Texture2D backgroundTexture, Rectangle sourceRect, Color backgroundColor)
            : base(CalculateSize(buttonSize, font, text), false )
        {
            BackgroundColor = backgroundColor;

            hudText = ZomLib.HUD.HUDUtil.CreateText(font, text.Length);
            hudText.TextAlignment = HUDText.TextAlignmentEnum.Left;
            hudText.Append(text);
            // The caption's box shrinks to its measured text, so centre alignment places the
            // caption by its real extent.
            hudText.SetSize(hudText.MeasureString());
            hudText.Tint = Color.White;

            hudIcon = new HUDIcon(buttonSize);
            hudIcon.Texture = backgroundTexture;
            hudIcon.SourceRectangle = sourceRect;

            AddElement(hudIcon, new AlignmentConstraints() { AlignmentType = Alignment.Center});
            AddElement(hudText, new AlignmentConstraints() { AlignmentType = Alignment.Center});
        }

        /// <summary>
        /// The width is the icon width plus the caption width, and the height is the taller of the
        /// two, so a 32x32 icon with a 60x18 caption gives 92x32.
        /// </summary>
        protected static Vector2 CalculateSize(Vector2 buttonSize, SpriteFont font, string text)
        {
            Vector2 textSize = font.MeasureString(text);
            return new Vector2(buttonSize.X + textSize.X, Math.Max(buttonSize.Y, textSize.Y));
        }

        /// <summary>
        /// Nothing is drawn while Visible is false. The caption goes last so it sits over the icon,
        /// and a null texture leaves only the caption showing.
        /// </summary>
        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (Visible)
            {
                base.Draw(gameTime, spriteBatch);

                if (hudIcon.Texture != null)
                    hudIcon.Draw(gameTime, spriteBatch);

                hudText.Draw(gameTime, spriteBatch);
            }
        }
    }
}
