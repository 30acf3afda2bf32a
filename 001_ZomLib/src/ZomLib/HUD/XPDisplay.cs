/*
 * Shows the player's experience bar at the bottom centre of a 1024-wide HUD strip, with a notice
 * above it when stat points are unspent. LoadContent builds the container, the bar, the optional
 * XP text and the notice, and hands them to an alignment layout. HandleStatsChanged pushes new
 * stats in: it sets the bar fill and the notice's visibility, rewrites the texts and lays
 * everything out again. The notice shows a gamepad button icon or the keyboard key name, depending
 * on the current input device. Draw skips the whole component while the HUD manager's weapon
 * comparison is active.
 */
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using GameStateManagement;
using HUD;
using Core;
using Tweaker;
using ZomLib.Items;
using ZomLib.Input;

namespace ZomLib.HUD
{
    public class XPDisplay : HUDComponent
    {
        [TweakBool]
        protected static bool DRAW = true;

        protected static int PADDING_BETWEEN_BARS = 10;
        protected static int XP_BAR_THICKNESS = 10;
        protected static int BUTTON_SIZE = 24;
        protected static float BORDER_THICKNESS = 2f;
        protected static float THIN_BORDER_THICKNESS = 1f;
        protected static Vector2 DROP_SHADOW_OFFSET = new Vector2(4f, 4f);
        protected static Vector2 CONTAINER_PADDING = new Vector2(4f, 4f);
        /// <summary>
        /// When false, UpdateStrings still fills xpText, but it is never added as an element of the
        /// bar.
        /// </summary>
        protected static bool SHOW_XP_NUMBER = false;

        protected Stats.PlayerStats stats;
        protected HUDContainer xpContainer;
        protected HUDFilledBar xpBar;
        protected HUDText xpText;
        protected HUDButton spendPointsNotification;

        /// <summary>
        /// The height comes from a static method because the base constructor call runs before any
        /// instance code.
        /// </summary>
        public XPDisplay(HUDManager hudManager) :
            base(hudManager, new Vector2(1024, CalculateTotalHeight()), false)
        {
            // The layout region covers the whole component, so BottomCenter and TopCenter put the
            // bar and the notice at opposite edges.
            this.layoutManager = new AlignmentLayoutManager(new Rectangle(0, 0, (int)this.size.X, (int)this.size.Y));
        }

        /// <summary>
        /// Two bar thicknesses, padding above and below, and the gap: 10 + 8 + 10 + 10 = 38.
        /// </summary>
        protected static float CalculateTotalHeight()
        {
            return XP_BAR_THICKNESS + (CONTAINER_PADDING.Y * 2) + XP_BAR_THICKNESS + PADDING_BETWEEN_BARS;
        }

        public override void LoadContent(Microsoft.Xna.Framework.Content.ContentManager content)
        {
            spendPointsNotification = HUDUtil.CreateButton(new Vector2((float)BUTTON_SIZE), "xboxControllerBack", " to assign stat points", ScreenManager.Instance.HudManager.HudFont18, ScreenManager.Instance.HudManager.SpriteSheet);
            spendPointsNotification.hudText.TextDropShadowColor = Color.Black;

            // The container is the bar size plus padding on every side, 1032 by 18.
            xpContainer = new HUDContainer(new Vector2(1024, XP_BAR_THICKNESS) + (CONTAINER_PADDING * 2))
            {
                BackgroundColor = Color.White,
                HasBorder = true,
                BorderThickness = BORDER_THICKNESS,
                BorderColor = Color.Black,
                HasDropShadow = true,
                DropShadowColor = Color.Black,
                DropShadowOffset = DROP_SHADOW_OFFSET
            };

            xpBar = new HUDFilledBar(new Vector2(1024, XP_BAR_THICKNESS))
            {
                BackgroundColor = Color.DarkGray,
                ForegroundColor = Color.Gold,
                HasBorder = true,
                BorderThickness = THIN_BORDER_THICKNESS,
                BorderColor = Color.Black
            };

            xpText = new HUDText(ScreenManager.Instance.HudManager.HudFont14, 17)
            {
                TextAlignment = HUDText.TextAlignmentEnum.Center,
                Tint = Color.White,
                HasTextDropShadow = true,
                TextDropShadowColor = Color.Black
            };

            AddElement(xpContainer,
                new AlignmentConstraints()
                {
                    AlignmentType = Alignment.BottomCenter,
                    AllowOutsideSafeArea = true
                });
            xpContainer.AddElement(xpBar, new AlignmentConstraints() { AlignmentType = Alignment.Center });

            AddElement(spendPointsNotification,
                new AlignmentConstraints()
                {
                    AlignmentType = Alignment.TopCenter,
                    AllowOutsideSafeArea = true
                });

            if (SHOW_XP_NUMBER)
            {
                xpBar.AddElement(xpText, new AlignmentConstraints() { AlignmentType = Alignment.Center });
            }
        }

        /// <summary>
        /// Call only after LoadContent, since it writes to xpBar and spendPointsNotification.
        /// </summary>
        public void HandleStatsChanged(Stats.PlayerStats stats)
        {
            this.stats = stats;

            // Fill is progress within the current level; 150 of 600 gives 0.25. Because this is
            // float division, a zero XPTotalThisLevel yields NaN or infinity rather than throwing.
            xpBar.Percentage = (float)stats.XPGainedThisLevel / (float)stats.XPTotalThisLevel;
            // Visibility is set before UpdateStrings, which reads it to decide whether to rebuild
            // the notice text.
            spendPointsNotification.Visible = stats.UnspentPoints > 0;
            UpdateStrings();
        }

        protected void UpdateStrings()
        {
            // Before the first stats update, only Layout runs.
            if (stats != null)
            {
                xpText.ClearString();
                xpText.Append("XP: ");
                xpText.AppendLong(stats.CurrentXP);
                xpText.Append(" / ");
                xpText.AppendLong(stats.NextLevelXP);

                if (spendPointsNotification.Visible)
                {
                    bool usingGamepad = Singleton<Input.InputManager>.Instance.IsUsingGamepad();
                    if (usingGamepad)
                    {
                        // With a gamepad the button icon names the action, so the text is just the
                        // suffix.
                        spendPointsNotification.HUDIcon.Visible = true;
                        spendPointsNotification.HUDText.ClearString();
                        spendPointsNotification.HUDText.Append(" to assign stat points");
                    }
                    else // Use keyboard
                    {
                        spendPointsNotification.HUDIcon.Visible = false;
                        spendPointsNotification.HUDText.ClearString();
                        // On keyboard the icon is hidden and the bound key's friendly name is
                        // written before the suffix.
                        spendPointsNotification.HUDText.Append(InputUtil.GetFriendlyButtonName(Input.InputAction.OpenStatScreen));
                        spendPointsNotification.HUDText.Append(" to assign stat points");
                    }
                }
            }
            // Runs on every update because text contents and visibility may have changed.
            Layout();
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // The cast throws if hudManager is not a ZomHUDManager.
            bool drawingStats = ((ZomHUDManager)hudManager).CompareWeaponsActive;
            if (DRAW && !drawingStats)
            {
                base.Draw(gameTime, spriteBatch);
            }
        }
    }
}
