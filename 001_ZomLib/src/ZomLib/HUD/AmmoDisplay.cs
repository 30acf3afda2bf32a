/*
 * Shows primary ammunition (top row) and secondary ammunition (bottom row) as an icon plus
 * "current / max" text, over a translucent grey quad the size of the component. The elements are
 * built in LoadContent, and the text changes only when HandleStatsChanged supplies new
 * PlayerStats, so that call must come after LoadContent.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using HUD;

namespace ZomLib.HUD
{
    public class AmmoDisplay : HUDComponent
    {
        protected HUDIcon pAmmoIcon;
        protected HUDIcon sAmmoIcon;

        protected HUDFilledQuad backgroundQuad;

        protected HUDText pAmmoText;
        protected HUDText sAmmoText;
        protected ZomLib.Stats.PlayerStats stats;

        protected static string P_AMMO_ICON = "p_ammo_icon";
        protected static string S_AMMO_ICON = "s_ammo_icon";

        protected static Color DEFAULT_TINT = Color.Blue;

        public AmmoDisplay(HUDManager hudManager)
            : base(hudManager, new Vector2(200f, 100f), false)
        {
            // Set before LoadContent, which copies this tint into both icons and both text
            // elements.
            Tint = DEFAULT_TINT;
        }

        public override void LoadContent(ContentManager content)
        {
            pAmmoIcon = new HUDIcon(new Vector2(30f))
            {
                Texture = this.hudManager.SpriteSheet.Texture,
                SourceRectangle = this.hudManager.SpriteSheet.SourceRectangle(P_AMMO_ICON),
                Tint = this.Tint
            };
            sAmmoIcon = new HUDIcon(new Vector2(30f))
            {
                Texture = this.hudManager.SpriteSheet.Texture,
                SourceRectangle = this.hudManager.SpriteSheet.SourceRectangle(S_AMMO_ICON),
                Tint = this.Tint
            };


            pAmmoText = new HUDText(GameStateManagement.ScreenManager.Instance.HudManager.HudFont14, 13)
            {
                Tint = this.Tint,
                TextAlignment = HUDText.TextAlignmentEnum.Left
            };
            sAmmoText = new HUDText(GameStateManagement.ScreenManager.Instance.HudManager.HudFont14, 13)
            {
                Tint = this.Tint,
                TextAlignment = HUDText.TextAlignmentEnum.Left
            };

            // Covers the full 200 by 100 area behind the icons and text.
            backgroundQuad = new HUDFilledQuad(this.GetSize())
            {
                Tint = Color.LightGray * 0.5f
            };
            AddElement(backgroundQuad, new AlignmentConstraints
            { AlignmentType = Alignment.TopLeft });

            AddElement(pAmmoIcon, new AlignmentConstraints
            { AlignmentType = Alignment.TopLeft });
            AddElement(pAmmoText, new AlignmentConstraints
            { AlignmentType = Alignment.TopLeft, HorizontalMargin = 0.2f });
            AddElement(sAmmoIcon, new AlignmentConstraints
            { AlignmentType = Alignment.BottomLeft });
            AddElement(sAmmoText, new AlignmentConstraints
            { AlignmentType = Alignment.BottomLeft, HorizontalMargin = 0.2f });
        }

        /// <summary>
        /// Keeps the stats and rewrites both lines at once. Before LoadContent the text elements do
        /// not exist yet, so this cannot run earlier.
        /// </summary>
        public void HandleStatsChanged(ZomLib.Stats.PlayerStats stats)
        {
            this.stats = stats;
            UpdateStrings();
        }

        /// <summary>
        /// Index 0 is primary and index 1 is secondary; Ammo of [12, 3] with MaxAmmo of [60, 20]
        /// gives "12 / 60" and "3 / 20". Both arrays need at least two entries, and stats must not
        /// be null.
        /// </summary>
        private void UpdateStrings()
        {
            pAmmoText.ClearString();
            pAmmoText.AppendLong(this.stats.Ammo[0]);
            pAmmoText.Append(" / ");
            pAmmoText.AppendLong(this.stats.MaxAmmo[0]);

            sAmmoText.ClearString();
            sAmmoText.AppendLong(this.stats.Ammo[1]);
            sAmmoText.Append(" / ");
            sAmmoText.AppendLong(this.stats.MaxAmmo[1]);
        }
    }
}
