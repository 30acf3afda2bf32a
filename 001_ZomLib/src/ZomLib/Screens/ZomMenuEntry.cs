/*
 * Menu entry built as a HUD container; the font constructor sizes the panel to the measured text
 * plus horizontal padding and adds a centred, shadowed label. Each Draw highlights the entry by
 * comparing the parent screen's CurrentSelectionIndex with MenuOrderIndex. OnSelected, OnEntryLeft
 * and OnEntryRight raise the matching event and play a menu sound cue.
 */
using Core;
using System;
using System.Linq;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ZomLib.Audio;
using ZomLib.HUD;

namespace ZomLib.Screens
{
    public class ZomMenuEntry : global::HUD.HUDContainer
    {
        /// <summary>
        /// Adds 20 pixels of width and none of height; with the label centred, that leaves 10
        /// pixels on each side.
        /// </summary>
        public static Vector2 DEFAULT_PADDING = new Vector2(20f, 0);

        public event EventHandler<PlayerIndexEventArgs> Selected;
        /// <summary>
        /// Must be unique within the parent screen, otherwise several entries highlight at once.
        /// </summary>
        public int MenuOrderIndex;
        public global::HUD.HUDText Label;
        /// <summary>
        /// Must be assigned before the first Draw, which reads it without a null check.
        /// </summary>
        public ZomMenuScreen ParentScreen;

        public event EventHandler<PlayerIndexEventArgs> OnLeft;
        public event EventHandler<PlayerIndexEventArgs> OnRight;
        
        public ZomMenuEntry(Vector2 size, int menuOrderIndex)
            :base(size)
        {
            MenuOrderIndex = menuOrderIndex;
        }
        public ZomMenuEntry(SpriteFont font, string text, int menuOrderIndex)
            : this(font.MeasureString(text) + DEFAULT_PADDING, menuOrderIndex)
        {
            Label = ZomLib.HUD.HUDUtil.CreateText(font, text.Length);
            Label.TextAlignment = global::HUD.HUDText.TextAlignmentEnum.Center;
            Label.Append(text);
            Label.Tint = ZomLib.HUD.ColorUtil.MenuEntryTextColor;
            Label.HasTextDropShadow = true;
            Label.TextDropShadowColor = ZomLib.HUD.ColorUtil.MenuEntryTextDropShadowColor;
            AddElement(Label, new global::HUD.AlignmentConstraints() { AlignmentType = global::HUD.Alignment.Center, AllowOutsideSafeArea = true });
        }

        public void OnSelected(PlayerIndex playerIndex)
        {
            // The cue plays only when a handler exists, so entries with no action stay silent.
            if (Selected != null)
            {
                Selected(this, new PlayerIndexEventArgs(playerIndex));
                AudioManager.Instance.PlayCue("menu_select");
            }
        }
        public void OnEntryLeft(PlayerIndex playerIndex)
        {
            if (OnLeft != null)
            {
                OnLeft(this, new PlayerIndexEventArgs(playerIndex));
                AudioManager.Instance.PlayCue("menu_click");
            }
        }
        public void OnEntryRight(PlayerIndex playerIndex)
        {
            if (OnRight != null)
            {
                OnRight(this, new PlayerIndexEventArgs(playerIndex));
                AudioManager.Instance.PlayCue("menu_click");
            }
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // The background is picked again every frame, so a selection change shows at once
            // without any stored state.
            if (this.ParentScreen.CurrentSelectionIndex == this.MenuOrderIndex)
            {
                this.BackgroundColor = ZomLib.HUD.ColorUtil.MenuEntrySelectedBackgroundColor;
            }
            else
            {
                this.BackgroundColor = ZomLib.HUD.ColorUtil.MenuEntryBackgroundColor;
            }

            base.Draw(gameTime, spriteBatch);
        }
    }
}
