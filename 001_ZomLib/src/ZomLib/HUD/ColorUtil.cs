/*
 * Holds the shared HUD colors as static fields that HUDUtil and other HUD code read when they
 * build elements. A few named ColorSchemes supply background, label and field backgrounds;
 * CurrentScheme picks one. Its colors are copied into the matching static fields once, at type
 * initialization. Color is a struct, so each element keeps the value it read, and a later change
 * to a field only affects elements created afterwards.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ZomDataTypes;

namespace ZomLib.HUD
{
    public class ColorUtil
    {
        /// <summary>
        /// Groups the three background colors that vary by scheme; borders, shadows and text colors
        /// are set in single fields below.
        /// </summary>
        public struct ColorScheme
        {
            public Color BackgroundColor;
            public Color LabelBackgroundColor;
            public Color FieldBackgroundColor;
        }

        public static ColorScheme BlackAndWhite = new ColorScheme
        {
            BackgroundColor = Color.White,
            LabelBackgroundColor = Color.White,
            FieldBackgroundColor = Color.DarkGray
        };

        public static ColorScheme SubtleBlue = new ColorScheme
        {
            BackgroundColor = new Color(114, 130, 153),
            LabelBackgroundColor = new Color(188, 211, 242),
            FieldBackgroundColor = new Color(101, 102, 101)
        };

        public static ColorScheme OffWhite = new ColorScheme
        {
            BackgroundColor = new Color(247, 247, 247),
            LabelBackgroundColor = new Color(247, 247, 247),
            FieldBackgroundColor = Color.DarkGray
        };

        public static ColorScheme BlueAndOrange = new ColorScheme
        {
            BackgroundColor = new Color(69, 129, 154),
            LabelBackgroundColor = new Color(147, 189, 208),
            FieldBackgroundColor = new Color(188, 149, 104)
        };

        public static ColorScheme Greenie = new ColorScheme
        {
            BackgroundColor = new Color(171, 201, 188),
            LabelBackgroundColor = new Color(241, 216, 206),
            FieldBackgroundColor = new Color(39, 103, 75)
        };


        /// <summary>
        /// Must stay declared after the schemes and before the fields that read it. Static
        /// initializers run in textual order, so an earlier position would leave it, and the colors
        /// copied from it, at the zeroed default.
        /// </summary>
        public static ColorScheme CurrentScheme = SubtleBlue;

        public static Color DropShadowColor = Color.Black;

        public static Color BorderColor = Color.Black;

        public static Color TextColor = Color.Black;
        public static Color TextDropShadowColor = Color.DarkGray;

        /// <summary>
        /// Copied once; assigning a different CurrentScheme later does not change this field or the
        /// label and field backgrounds.
        /// </summary>
        public static Color BackgroundColor = CurrentScheme.BackgroundColor;

        public static Color LabelBackgroundColor = CurrentScheme.LabelBackgroundColor;
        public static Color LabelBorderColor = Color.Black;
        public static Color LabelDropShadowColor = Color.Black;
        public static Color LabelTextColor = Color.Black;
        public static Color LabelTextDropShadowColor = Color.DarkGray;

        public static Color FieldBackgroundColor = CurrentScheme.FieldBackgroundColor;
        public static Color FieldBorderColor = Color.Black;
        public static Color FieldDropShadowColor = Color.Black;
        public static Color FieldTextColor = Color.White;
        public static Color FieldTextDropShadowColor = Color.Black;

        public static Color LevelUpTextColor = Color.Orange;
        public static Color LevelUpTextDropShadowColor = Color.Black;

        public static Color XPTextColor = Color.Green;
        public static Color XPDropShadowColor = Color.Black;

        public static Color ItemHighlightTextColor = Color.White;
        public static Color ItemHighlightDropShadowColor = Color.Black;

        /// <summary>
        /// Entries built by HUDUtil use this background; the selected color is for an entry in its
        /// highlighted state.
        /// </summary>
        public static Color MenuEntryBackgroundColor = Color.White;
        public static Color MenuEntrySelectedBackgroundColor = Color.Orange;
        public static Color MenuEntryBorderColor = Color.White;
        public static Color MenuEntryDropShadowColor = Color.Black;
        public static Color MenuEntryTextColor = Color.Black;
        public static Color MenuEntryTextDropShadowColor = Color.DarkGray;

        public static Color InputPanelBackgroundColor = Color.White;
        public static Color InputPanelBorderColor = Color.White;
        public static Color InputPanelDropShadowColor = Color.White;
        public static Color InputPanelTextColor = Color.Black;
        public static Color InputPanelTextDropShadowColor = Color.Gray;

        /// <summary>
        /// The float constructor takes components from 0 to 1, so each byte value is divided by
        /// 255; alpha 1 makes it fully opaque.
        /// </summary>
        public static Color SelectedFieldColor = new Color(245f / 255f, 187f / 255f, 103f / 255f, 1);
    }
}
