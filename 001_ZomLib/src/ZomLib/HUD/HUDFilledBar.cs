/*
 * A progress bar whose left-aligned child container is resized to a fraction of the bar's width.
 * Percentage is clamped to 0..1. SetSize and SetPosition pass changes on to the child so the fill
 * keeps matching the bar. ForegroundColor is the child's background color.
 */
using GameStateManagement;
using HUD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ZomLib.HUD
{
    using Microsoft.Xna.Framework.Graphics;

    public class HUDFilledBar : HUDContainer
    {
        protected float percentage;
        protected Texture2D texture;
        protected Rectangle rectangle;
        protected HUDContainer fillBar;

        public HUDFilledBar(Vector2 size) : base(size)
        {
            texture = ScreenManager.Instance.HudManager.SpriteSheet.Texture;
            rectangle = ScreenManager.Instance.HudManager.SpriteSheet.SourceRectangle("blank");
            fillBar = new HUDContainer(size);
            // Left alignment keeps the fill anchored at the bar's left edge as its width shrinks.
            this.AddElement(fillBar, new AlignmentConstraints { AlignmentType = Alignment.Left });
        }

        public float Percentage
        {
            get
            {
                return this.percentage;
            }

            set
            {
                // Out-of-range values are clamped. For example, 0.25 on a 200-wide bar gives a
                // 50-wide fill, and 1.7 is treated as 1.
                this.percentage = MathHelper.Clamp(value, 0, 1); 
                fillBar.SetSize(new Vector2(Size.X*percentage, Size.Y));
            }
        } 
        
        public Color ForegroundColor
        {
            get
            {
                return fillBar.BackgroundColor;
            }
            set
            {
                fillBar.BackgroundColor = value;
            }
        }

        public override void SetSize(Vector2 size)
        {
            base.SetSize(size);
            // The stored percentage is applied again to the new width, so resizing keeps the fill
            // ratio.
            fillBar.SetSize(new Vector2(Size.X*percentage, Size.Y));
        }

        public override void SetPosition(Vector2 pos)
        {
            base.SetPosition(pos);
            fillBar.SetPosition(pos);
        }
    }
}
