/*
 * Factory helpers that build HUD text fields, texts, menu entries, buttons and item effect
 * descriptions with a shared style. The style colors come from ColorUtil's static fields and are
 * read when each element is created. Default fonts and sprite sheets come from the ScreenManager
 * singleton's HudManager, which must already exist. CreateEffectString sums each affix type over
 * an item's affixes with CombineEffects, then formats each nonzero total with
 * CreateSingleEffectString. HUDSpriteAnimation wraps an animation player so an animation scaled to
 * the element's size can be drawn as a HUD element.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameStateManagement;
using ZomLib.Screens;
using ZomLib.Input;
using Core;
using HUD;
using ZomLib.Items;
using ZomLib.Weapons;
using ZomDataTypes;

namespace ZomLib.HUD
{

    public class HUDUtil
    {
        /// <summary>
        /// Uses HudManager's 14-point HUD font when no font is given.
        /// </summary>
        public static HUDTextField CreateField(string labelStr, Vector2 labelSize, Vector2 fieldSize)
        {
            return CreateField(labelStr, labelSize, fieldSize, GameStateManagement.ScreenManager.Instance.HudManager.HudFont14);
        }

        public static HUDTextField CreateField(string labelStr, Vector2 labelSize, Vector2 fieldSize, SpriteFont font)
        {
            // The LabelText and FieldText blocks are nested member initializers. They set
            // properties on the label and field objects that the constructor built, not on new
            // ones. The field text gets no Tint here, so it keeps the constructor's default.
            HUDTextField field = new HUDTextField(font, labelSize, labelStr, fieldSize, string.Empty, false)
            {
                LabelText =
                {
                    BackgroundColor = ColorUtil.LabelBackgroundColor,
                    HasBorder = true,
                    BorderThickness = 2,
                    BorderColor = ColorUtil.LabelBorderColor,
                    HasDropShadow = true,
                    DropShadowColor = ColorUtil.LabelDropShadowColor,
                    DropShadowOffset = new Vector2(4f, 4f),
                    TextAlignment = global::HUD.HUDText.TextAlignmentEnum.Center,
                    Tint = ColorUtil.LabelTextColor,
                    TextDropShadowColor = ColorUtil.LabelTextDropShadowColor
                },
                FieldText =
                {
                    BackgroundColor = ColorUtil.FieldBackgroundColor,
                    HasBorder = true,
                    BorderThickness = 2,
                    BorderColor = ColorUtil.FieldBorderColor,
                    HasDropShadow = true,
                    DropShadowColor = ColorUtil.FieldDropShadowColor,
                    DropShadowOffset = new Vector2(4f, 4f),
                    TextAlignment = global::HUD.HUDText.TextAlignmentEnum.Center
                }
            };

            return field;
        }

        public static HUDText CreateText(SpriteFont font, int maxChars)
        {
            // Centered text tinted with the shared text color and given a drop shadow.
            HUDText t = new HUDText(font, maxChars)
            {
                TextAlignment = global::HUD.HUDText.TextAlignmentEnum.Center,
                Tint = ColorUtil.TextColor,
                HasTextDropShadow = true,
                TextDropShadowColor = ColorUtil.TextDropShadowColor
            };

            return t;
        }

        public static ZomMenuEntry CreateZomMenuEntry(SpriteFont font, string text, int menuOrderIndex, ZomMenuScreen parentScreen)
        {
            // Menu entries get a 10-pixel drop shadow; keybind entries below use 4 pixels.
            ZomMenuEntry entry = new ZomMenuEntry(font, text, menuOrderIndex)
            {
                ParentScreen = parentScreen,
                BackgroundColor = ColorUtil.MenuEntryBackgroundColor,
                Tint = ColorUtil.MenuEntryTextColor,
                HasBorder = true,
                BorderThickness = 3,
                HasDropShadow = true,
                DropShadowColor = ColorUtil.MenuEntryDropShadowColor,
                DropShadowOffset = new Vector2(10f, 10f)
            };

            return entry;
        }

        public static KeybindMenuEntry CreateKeybindEntry(SpriteFont font, int menuOrderIndex, InputAction action, ZomMenuScreen parentScreen)
        {
            // Same style as CreateZomMenuEntry except for the smaller 4-pixel shadow offset.
            KeybindMenuEntry entry = new KeybindMenuEntry(font, menuOrderIndex, action)
            {
                ParentScreen = parentScreen,
                BackgroundColor = ColorUtil.MenuEntryBackgroundColor,
                Tint = ColorUtil.MenuEntryTextColor,
                HasBorder = true,
                BorderThickness = 3,
                HasDropShadow = true,
                DropShadowColor = ColorUtil.MenuEntryDropShadowColor,
                DropShadowOffset = new Vector2(4f, 4f)
            };

            return entry;
        }

        public static CharacterSlotMenuEntry CreateZomCharacterEntry(SpriteFont nameFont, SpriteFont detailsFont, int menuOrderIndex, ZomMenuScreen parentScreen, PlayerSaveData data)
        {
            // Styled like CreateZomMenuEntry, with separate fonts for the name and details and the
            // save data passed to the entry.
            CharacterSlotMenuEntry entry = new CharacterSlotMenuEntry(nameFont, detailsFont, menuOrderIndex, data)
            {
                ParentScreen = parentScreen,
                BackgroundColor = ColorUtil.MenuEntryBackgroundColor,
                Tint = ColorUtil.MenuEntryTextColor,
                HasBorder = true,
                BorderThickness = 3,
                HasDropShadow = true,
                DropShadowColor = ColorUtil.MenuEntryDropShadowColor,
                DropShadowOffset = new Vector2(10f, 10f)
            };

            return entry;
        }

        public static HUDButton CreateButton(Vector2 buttonSize, string textureName)
        {
            // Builds an untexted button whose image is the named region of the HUD sprite sheet,
            // drawn with Color.Transparent as its color argument.
            HUDButton b = new HUDButton(
                buttonSize,
                GameStateManagement.ScreenManager.Instance.HudManager.HudFont14,
                string.Empty,
                GameStateManagement.ScreenManager.Instance.HudManager.SpriteSheet.Texture,
                GameStateManagement.ScreenManager.Instance.HudManager.SpriteSheet.SourceRectangle(textureName),
                Color.Transparent);

            return b;
        }

        /// <summary>
        /// Same as the other overload, but the caller supplies the text, font and sprite sheet.
        /// </summary>
        public static HUDButton CreateButton(Vector2 buttonSize, string textureName, string text, SpriteFont font, SpriteSheetRuntime.SpriteSheet spriteSheet)
        {
            HUDButton b = new HUDButton(buttonSize, font, text, spriteSheet.Texture, spriteSheet.SourceRectangle(textureName), Color.Transparent);
            return b;
        }

        /// <summary>
        /// Builds one line per effect and joins them with newlines. An item with no effects gives
        /// an empty string.
        /// </summary>
        public static string CreateEffectString(Item item)
        {
            string s = string.Empty;

            // An exact, case-sensitive base-name match adds an extra line ahead of the affix
            // effects.
            if (item.BaseName.Equals("Penhorse Gun"))
            {
                s += "Spawns fairies\n";
            }

            // Piercing comes either from a gun's own flag or from a positive summed piercing
            // affix. Either way it is listed once, with a fixed value of 1.
            bool piercing = (item is GunWeapon && ((GunWeapon)item).Piercing);
            piercing |= CombineEffects(item, ItemAffixTypeEnum.Piercing) > 0;

            if (piercing)
            {
                s += CreateSingleEffectString(ItemAffixTypeEnum.Piercing, 1) + "\n";
            }
            
            // Effects whose totals cancel out are left out. For example, damage affixes of +10 and
            // -10 sum to 0, so no damage line appears. Lines always come in the order damage, clip
            // size, reload, speed, fire rate.
            int damage = CombineEffects(item, ItemAffixTypeEnum.DamagePercent);
            int clipsize = CombineEffects(item, ItemAffixTypeEnum.ClipSizePercent);
            int reload = CombineEffects(item, ItemAffixTypeEnum.ReloadPercent);
            int fireRate = CombineEffects(item, ItemAffixTypeEnum.FireRatePercent);
            int speed = CombineEffects(item, ItemAffixTypeEnum.RunWalkPercent);

            if (damage != 0) { s+= CreateSingleEffectString(ItemAffixTypeEnum.DamagePercent, damage) + "\n"; }
            if (clipsize != 0) { s+= CreateSingleEffectString(ItemAffixTypeEnum.ClipSizePercent, clipsize) + "\n"; }
            if (reload != 0) { s+= CreateSingleEffectString(ItemAffixTypeEnum.ReloadPercent, reload) + "\n"; }
            if (speed != 0) { s += CreateSingleEffectString(ItemAffixTypeEnum.RunWalkPercent, speed) + "\n"; }
            if (fireRate != 0) { s+= CreateSingleEffectString(ItemAffixTypeEnum.FireRatePercent, fireRate) + "\n"; }

            // Trim removes the newline after the last line.
            return s.Trim();
        }

        protected static int CombineEffects(Item item, ItemAffixTypeEnum affixType)
        {
            // Adds Val from every effect of the given type across all affixes. For example, two
            // affixes with damage 15 and 10 give 25.
            int effectAmount = 0;
            
            foreach (ItemAffix a in item.Affixes)
            {
                foreach (ModData mod in a.Effects)
                {
                    if (mod.AffixType == affixType)
                    {
                        effectAmount += mod.Val;
                    }
                }
            }

            return effectAmount;
        }

        protected static string CreateSingleEffectString(ItemAffixTypeEnum affixType, int val)
        {
            // This text remains for any type that the switch does not handle.
            string s = "Unknown affix: " + affixType;

            switch (affixType)
            {
                case ItemAffixTypeEnum.DamagePercent:
                    // The sign chooses the wording and the magnitude is printed, so -20 reads
                    // "Damage decreased by 20%".
                    s = "Damage " + (val > 0 ? "increased by " : "decreased by ") + Math.Abs(val) + "%";
                    break;
                case ItemAffixTypeEnum.ClipSizePercent:
                    s = "Clip size " + (val > 0 ? "increased by " : "decreased by ") + Math.Abs(val) + "%";
                    break;
                case ItemAffixTypeEnum.ReloadPercent:
                    s = "Reload speed " + (val > 0 ? "increased by " : "decreased by ") + Math.Abs(val) + "%";
                    break;
                case ItemAffixTypeEnum.FireRatePercent:
                    s = "Fire Rate " + (val > 0 ? "increased by " : "decreased by ") + Math.Abs(val) + "%";
                    break;
                case ItemAffixTypeEnum.Piercing:
                    s = "Piercing Shot";
                    break;
                case ItemAffixTypeEnum.RunWalkPercent:
                    s = "Player movement speed " + (val > 0 ? "increased by " : "decreased by ") + Math.Abs(val) + "%";
                    break;
            }

            return s;
        }
    }

    /// <summary>
    /// Draws a sprite-sheet animation stretched to the element's size, able to rotate about the
    /// frame's center. Update must be called each frame to advance the animation.
    /// </summary>
    public class HUDSpriteAnimation : HUDElement
    {
        protected SpriteSheetAnimationPlayer animPlayer;
        public float Rotation { get; set; }
        public Vector2 Origin { get; set; }

        public HUDSpriteAnimation(Vector2 size) : base(size)
        {
            Tint = Color.White;
            animPlayer = new SpriteSheetAnimationPlayer();
        }

        /// <summary>
        /// Scales the first frame to fill the element; a 128x64 element with 64x64 frames gets
        /// scale (2, 1). Origin is the frame center, using integer halving, so a 63-pixel width
        /// gives 31.
        /// </summary>
        public void PlayAnimation(SpriteSheetAnimation anim)
        {
            animPlayer.PlayAnimation(anim, 0, 0);
            animPlayer.Scale = new Vector2(size.X / (float)anim.GetFrameRectangle(0).Width,
                                           size.Y / (float)anim.GetFrameRectangle(0).Height);
            Origin = new Vector2((float)(anim.GetFrameRectangle(0).Width / 2), (float)(anim.GetFrameRectangle(0).Height / 2));
        }

        /// <summary>
        /// Changing the size does not recompute the player's scale; that happens only on the next
        /// PlayAnimation.
        /// </summary>
        public override void SetSize(Vector2 size)
        {
            base.SetSize(size);
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // The frame is drawn about its center. Adding Origin scaled by the player's scale puts
            // that center where an unrotated frame's top-left corner lands at Position.
            animPlayer.Draw(gameTime,
                spriteBatch,
                Position + (Origin * animPlayer.Scale),
                Rotation,
                Origin,
                SpriteEffects.None,
                Tint);
        }

        public void Update(GameTime gameTime)
        {
            animPlayer.Update(gameTime);
        }

        internal void Reset()
        {
            animPlayer.Reset();
        }
    }
}
