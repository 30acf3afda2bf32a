/*
 * Builds a HUD row or column that pairs a left-aligned label with a value field, both drawn with
 * drop shadows in the shared label and field colours. The container's size is worked out before
 * either text exists, from the two requested sizes plus a SPACING gap on the stacking axis.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace HUD
{
    public class HUDTextField : HUDStackContainer
    {
        protected static int SPACING = 10;
        protected HUDText labelText;
        protected HUDText fieldText;

        public HUDText LabelText { get { return labelText; } }
        public HUDText FieldText { get { return fieldText; } }

        /// <summary>
        /// A vertical stack adds the heights plus SPACING and takes the wider width, so a 100x20
        /// label and an 80x30 field give 100x60. A horizontal stack adds the widths instead and
        /// gives 190x30.
        /// </summary>
        public HUDTextField(SpriteFont font, Vector2 labelSize, string labelTextStr, Vector2 fieldSize, string fieldTextStr, bool vertical) :
            base(vertical ? new Vector2(Math.Max(labelSize.X, fieldSize.X), labelSize.Y + fieldSize.Y + SPACING) : new Vector2(labelSize.X + fieldSize.X + SPACING, Math.Max(labelSize.Y, fieldSize.Y)),
                vertical)
        {
            labelText = new HUDText(font, labelSize)
            {
                TextAlignment = HUDText.TextAlignmentEnum.Left,
                Tint = ZomLib.HUD.ColorUtil.LabelTextColor, 
                HasTextDropShadow = true, 
                TextDropShadowColor = ZomLib.HUD.ColorUtil.LabelTextDropShadowColor,
            };

            labelText.Append(labelTextStr);

            fieldText = new HUDText(font, fieldSize)
            {
                TextAlignment = HUDText.TextAlignmentEnum.Left,
                Tint = ZomLib.HUD.ColorUtil.FieldTextColor, 
                HasTextDropShadow = true, 
                TextDropShadowColor = ZomLib.HUD.ColorUtil.FieldTextDropShadowColor,
            };

            fieldText.Append(fieldTextStr);

            this.AddElement(labelText, new AlignmentConstraints() { AlignmentType = Alignment.Center});
            // The pad puts the SPACING gap before the field, on the same axis the container size
            // reserved it on.
            this.AddElement(fieldText, new AlignmentConstraints() { AlignmentType = Alignment.Center, HorizontalPad = vertical ? 0 : SPACING, VerticalPad = vertical ? SPACING : 0 });
        }
    }
}
