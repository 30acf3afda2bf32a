/*
 * Shows a text prompt above the prop nearest the player. LoadContent creates the buffer and font,
 * so it must run before HandleNearestPropChanged. Each change of nearest prop clears the text and,
 * for a prop that shows callouts, rebuilds the label, centres it and places it above the prop.
 * Draw works in world units: the font is scaled by MetersPerPixel and a shadow is drawn under the
 * text.
 */
namespace ZomLib.HUD
{
    using System.Text;
    using global::HUD;
    using GameStateManagement;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using ZomLib.Input;
    using ZomLib.Level.Props;

    public class CalloutDisplay : HUDComponent
    {
        public CalloutDisplay(HUDManager hudManager) : base(hudManager, new Vector2(10), true)
        {
        }

        public override void LoadContent(ContentManager content)
        {
            stringBuilder = new StringBuilder();
            font = ScreenManager.Instance.HudManager.HudFont14;
        }

        public void HandleNearestPropChanged(Prop nearestProp)
        {
            // The text is cleared even when the new prop is null. Draw checks the prop again, so
            // nothing stale appears.
            stringBuilder.Remove(0, stringBuilder.Length);
            this.nearestProp = nearestProp;

            if ((nearestProp != null) && nearestProp.ShowCallout)
            {
                UpdateText();
                Vector2 size = font.MeasureString(stringBuilder);
                this.origin = size/2.0f;
                // The position is Y_OFFSET plus half the prop's render height above its body
                // center. For example, height 2 gives 1 + 1 = 2 units.
                Position = nearestProp.Fixture.Body.Position - new Vector2(0, Y_OFFSET + nearestProp.RenderDimensions.Y/2);
            }
        }

        private void UpdateText()
        {
            // Activatable props get a prefix of the activate button's name and " - " before the
            // prop name.
            if (nearestProp.Activatable)
            {
                stringBuilder.Append(InputUtil.GetFriendlyButtonName(InputAction.Activate));
                stringBuilder.Append(" - ");
            }
            stringBuilder.Append(nearestProp.Name);
        }


        public override void Update(GameTime gameTime)
        {
                 
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if ((nearestProp != null) && nearestProp.ShowCallout)
            {
                // The shadow offset of 2 pixels is converted to world units. The origin, half the
                // measured text, centres the label on Position.
                spriteBatch.DrawString(font, stringBuilder, Position + new Vector2(2*Units.MetersPerPixel), ColorUtil.ItemHighlightDropShadowColor, 0, origin, Units.MetersPerPixel, SpriteEffects.None, 0);
                spriteBatch.DrawString(font, stringBuilder, Position, ColorUtil.ItemHighlightTextColor, 0, origin, Units.MetersPerPixel, SpriteEffects.None, 0);
            }
        }

        protected static float Y_OFFSET = 1;
        protected StringBuilder stringBuilder;
        protected Prop nearestProp;
        protected SpriteFont font;
        protected Vector2 origin;
    }
}
