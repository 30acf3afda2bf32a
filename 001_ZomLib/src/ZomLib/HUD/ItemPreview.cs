/*
 * Shows the weapon stats of the pickup the player has focused as a text block with a drop shadow
 * on the HUD. HandleItemPreviewUpdate rebuilds one shared StringBuilder from the weapon's modified
 * stats and sizes the component to the measured text. Draw shows the text only while an item is
 * held. LoadContent must run before the first preview update, because it creates the builder.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZomLib.Items;
using Core;
using GameStateManagement;
using ZomLib.Weapons;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using HUD;
using Extensions;

namespace ZomLib.HUD
{
    public class ItemPreview : HUDComponent
    {
        /// <summary>
        /// One builder reused for every preview: it is cleared and refilled on each focus change
        /// and passed directly to DrawString.
        /// </summary>
        protected StringBuilder stringBuilder;
        /// <summary>
        /// Draw shows the text only while this is non-null.
        /// </summary>
        protected Item item;

        public ItemPreview(HUDManager hudManager)
            : base(hudManager, new Vector2(200, 300), false)
        {

        }

        public override void LoadContent(Microsoft.Xna.Framework.Content.ContentManager content)
        {
            stringBuilder = new StringBuilder();
        }

        public override void Update(GameTime gameTime)
        {
        }

        /// <summary>
        /// When the player changes his currently focused pickup, this will be called.
        /// We will update this.item so that the item in the pickup is the one that is displayed when we draw this HUD.
        /// </summary>
        /// <param name="pickup"></param>
        public void HandleItemPreviewUpdate(AbstractPickup pickup)
        {
            // The old text is always cleared, even when the new pickup adds no lines.
            stringBuilder.Remove(0, stringBuilder.Length);

            if (pickup is ItemPickup)
            {
                item = ((ItemPickup)(pickup)).Item;
                if (item != null)
                {
                    // Items that are neither gun nor melee weapons add no lines, so the text stays
                    // empty.
                    if (item is GunWeapon)
                    {
                        UpdateText((GunWeapon)item);
                    }
                    else if (item is MeleeWeapon)
                    {
                        UpdateText((MeleeWeapon)item);
                    }
                }
            }
            

            // The size follows the measured text, so it matches the lines built above.
            this.size = ScreenManager.Instance.HudManager.HudFont14.MeasureString(stringBuilder);
        }

        protected void UpdateText(GunWeapon gun)
        {
            stringBuilder.AppendLine(gun.FullName);
            // The int overload of AppendStat shows clip size as it is; float stats go through the
            // scaled overload.
            AppendStat("Fire Rate: ", gun.CalculateModFireRate());
            AppendStat("Reload Rate: ", gun.CalculateModReloadRate());
            AppendStatRange("Damage: ", gun.CalculateModDamageLowerBound(), gun.CalculateModDamageUpperBound());
            AppendStat("Force: ", gun.Force);
            AppendStat("Spread: ", gun.Spread);
            AppendStat("Clip Size: ", gun.CalculateModClipSize());
        }

        protected void UpdateText(MeleeWeapon melee)
        {
            stringBuilder.AppendLine(melee.FullName);
            AppendStat("Fire Rate: ", melee.CalculateModFireRate());
            AppendStatRange("Damage: ", melee.CalculateModDamageLowerBound(), melee.CalculateModDamageUpperBound());
            AppendStat("Force: ", melee.Force);
        }

        /// <summary>
        /// Helper function which appends string values to the stringbuilder
        /// for the purpose of showing text on the screen
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        protected void AppendStat(string name, float value)
        {
            stringBuilder.Append(name);
            stringBuilder.AppendLong((int)(value * 100));
            stringBuilder.AppendLine();
        }

        protected void AppendStat(string name, int value)
        {
            stringBuilder.Append(name);
            stringBuilder.AppendLong(value);
            stringBuilder.AppendLine();
        }

        /// <summary>
        /// For example, low 10 and high 15 produce the line "Damage: 10 - 15".
        /// </summary>
        protected void AppendStatRange(string name, int low, int high)
        {
            stringBuilder.Append(name);
            stringBuilder.AppendLong(low);
            stringBuilder.Append(" - ");
            stringBuilder.AppendLong(high);
            stringBuilder.AppendLine();
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (item != null)
            {
                // The black copy is drawn first, 3 pixels down and right, so the white text drawn
                // next sits on top of it as a shadow.
                spriteBatch.DrawString(ScreenManager.Instance.HudManager.HudFont14, stringBuilder, this.Position + new Vector2(3), Color.Black);
                spriteBatch.DrawString(ScreenManager.Instance.HudManager.HudFont14, stringBuilder, this.Position, Color.White);
            }
        }
    }
}
