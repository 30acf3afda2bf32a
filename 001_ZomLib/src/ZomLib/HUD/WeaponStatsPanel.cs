/*
 * Shows one weapon's name, icons and stat rows in a vertical stack, and can tint each stat label
 * by comparing it with a second weapon. Callers hand over weapons with SetWeapon or SetWeapons,
 * which only set a dirty flag when a reference changes. Refresh does the real work once per
 * change: it sizes and picks icon sprites for the DisplayMode, rebuilds the element list with only
 * the rows that fit the weapon's kind, writes the text and lays everything out. CompareTo and
 * ResetColors only change label background colours, so they work without a Refresh, but CompareTo
 * needs a current weapon to be set.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

using Core;
using GameStateManagement;
using HUD;
using ZomDataTypes;
using ZomLib.Weapons;
using ZomLib.Stats;


namespace ZomLib.HUD
{
    /// <summary>
    /// The two main use cases for this panel are showing the
    /// current weapon and comparing weapons
    /// </summary>
    public class WeaponStatsPanel : HUDStackContainer
    {
        /// <summary>
        /// Only CharacterScreen behaves differently; the two compare modes take the same path in
        /// Refresh and UpdateIconContainer, both showing the current weapon as one large icon.
        /// </summary>
        public enum DisplayModeEnum
        {
            CharacterScreen, // shows the player's three weapons and highlights the current one
            CompareYourWeapon, // compare to the weapon you're using
            CompareOtherWeapon // compare to a weapon you're not using
        }

        /// <summary>
        /// Setting the mode does not mark the panel dirty, so a new mode appears only after a
        /// weapon change lets Refresh run again.
        /// </summary>
        public DisplayModeEnum DisplayMode { set; get; }

        /// <summary>
        /// currentWeapon supplies every stat row; the primary, secondary and melee references only
        /// drive the CharacterScreen icons, and SetWeapon clears them.
        /// </summary>
        protected Weapon currentWeapon;
        protected Weapon primaryWeapon;
        protected Weapon secondaryWeapon;
        protected Weapon meleeWeapon;

        /// <summary>
        /// The icon container is nested inside this panel and is refilled for the mode by
        /// UpdateIconContainer; primaryWeaponIcon also serves as the single icon in both compare
        /// modes.
        /// </summary>
        protected HUDStackContainer iconContainer;
        protected HUDIcon primaryWeaponIcon;
        protected HUDIcon secondaryWeaponIcon;
        protected HUDIcon meleeWeaponIcon;

        /// <summary>
        /// All rows are built once in the constructor and reused. UpdateFields decides which rows
        /// are in the stack, and UpdateStrings rewrites only the rows that fit the current weapon's
        /// kind, so a row that is left out keeps its last text.
        /// </summary>
        protected HUDText nameText;
        protected HUDTextField damageField;
        protected HUDTextField firingSpeedField;
        protected HUDTextField dpsField;
        protected HUDTextField spreadField;
        protected HUDTextField clipSizeField;
        protected HUDTextField ammoConsumptionField;
        protected HUDTextField reloadField;
        protected HUDTextField rangeField;
        protected HUDTextField forceField;

        protected HUDText affixEffectsText;

        /// <summary>
        /// Base spacing unit: it is doubled between sections and between the CharacterScreen icons,
        /// and used once between stat rows.
        /// </summary>
        protected static int VERTICAL_PAD = 4;
        protected static Vector2 LARGE_ICON_SIZE = new Vector2(64f);
        protected static Vector2 SMALL_ICON_SIZE = new Vector2(32f);

        /// <summary>
        /// Set by the two setters and cleared only at the end of Refresh; it starts false, so
        /// Refresh does nothing until a setter reports a change.
        /// </summary>
        protected bool isDirty;

        /// <summary>
        /// The base size is 400 by 480; the name box, the affix box and each stat row (200 label
        /// plus 200 value) are all 400 wide to match it.
        /// </summary>
        public WeaponStatsPanel()
            : base(new Vector2(400f, 480f), true)
        {
            int numberFieldWidth = 200;
            int valueFieldWidth = 200;
            // The height of "W" in each font serves as the line height for the rows and the title
            // box.
            Vector2 fontSize = GameStateManagement.ScreenManager.Instance.HudManager.HudFont14.MeasureString("W");
            Vector2 titleFontSize = GameStateManagement.ScreenManager.Instance.HudManager.HudFont18.MeasureString("W");


            // Initial width is 64 + 4*6 + 2*32 = 152 and height 64, which fits one large and two
            // small icons with an 8-pixel pad each (3*8 = 24); StretchToFitContents later resizes
            // the container anyway.
            iconContainer = new HUDStackContainer(new Vector2(LARGE_ICON_SIZE.X + (VERTICAL_PAD * 6) + (2.0f * SMALL_ICON_SIZE.X), LARGE_ICON_SIZE.Y), false);
            // All three icons share the scene's sprite sheet texture; only their SourceRectangle
            // changes per weapon, in SetSourceRectangle.
            primaryWeaponIcon = new HUDIcon(LARGE_ICON_SIZE)
            {
                Texture = SceneManager.Instance.CurrentScene.AssetManager.SpriteSheet.Texture
            };
            secondaryWeaponIcon = new HUDIcon(LARGE_ICON_SIZE)
            {
                Texture = SceneManager.Instance.CurrentScene.AssetManager.SpriteSheet.Texture
            };
            meleeWeaponIcon = new HUDIcon(LARGE_ICON_SIZE)
            {
                Texture = SceneManager.Instance.CurrentScene.AssetManager.SpriteSheet.Texture
            };
            

            nameText = new HUDText(GameStateManagement.ScreenManager.Instance.HudManager.HudFont18, new Vector2(400f, titleFontSize.Y))
            {
                TextAlignment = HUDText.TextAlignmentEnum.Center,
                BackgroundColor = ColorUtil.FieldBackgroundColor,
                HasTextDropShadow = true,
                TextDropShadowColor = ColorUtil.FieldTextDropShadowColor,
                Tint = Color.White,
            
                HasBorder = true,
                BorderThickness = 2f,
                BorderColor = ColorUtil.FieldBorderColor,
                HasDropShadow = true,
                DropShadowColor = ColorUtil.FieldDropShadowColor,
                DropShadowOffset = new Vector2(4f)
            };

            // Each row gets two 200-wide parts, one line of the 14-point font high.
            damageField = HUDUtil.CreateField("Damage: ", new Vector2(numberFieldWidth, fontSize.Y), new Vector2(valueFieldWidth, fontSize.Y));
            firingSpeedField = HUDUtil.CreateField("Firing Speed: ", new Vector2(numberFieldWidth, fontSize.Y), new Vector2(valueFieldWidth, fontSize.Y));
            dpsField = HUDUtil.CreateField("Damage Per Second: ", new Vector2(numberFieldWidth, fontSize.Y), new Vector2(valueFieldWidth, fontSize.Y));
            spreadField = HUDUtil.CreateField("Spread: ", new Vector2(numberFieldWidth, fontSize.Y), new Vector2(valueFieldWidth, fontSize.Y));
            clipSizeField = HUDUtil.CreateField("Clip Size: ", new Vector2(numberFieldWidth, fontSize.Y), new Vector2(valueFieldWidth, fontSize.Y));
            ammoConsumptionField = HUDUtil.CreateField("Ammo Consumption: ", new Vector2(numberFieldWidth, fontSize.Y), new Vector2(valueFieldWidth, fontSize.Y));
            reloadField = HUDUtil.CreateField("Reload Time: ", new Vector2(numberFieldWidth, fontSize.Y), new Vector2(valueFieldWidth, fontSize.Y));
            rangeField = HUDUtil.CreateField("Range: ", new Vector2(numberFieldWidth, fontSize.Y), new Vector2(valueFieldWidth, fontSize.Y));
            forceField = HUDUtil.CreateField("Force: ", new Vector2(numberFieldWidth, fontSize.Y), new Vector2(valueFieldWidth, fontSize.Y));

            // The affix box starts one line high; UpdateStrings grows it to the measured height of
            // the effect text.
            affixEffectsText = new HUDText(GameStateManagement.ScreenManager.Instance.HudManager.HudFont14, new Vector2(400f, fontSize.Y))
            {

                TextAlignment = HUDText.TextAlignmentEnum.Center,
                BackgroundColor = ColorUtil.FieldBackgroundColor,
                HasTextDropShadow = true,
                TextDropShadowColor = ColorUtil.FieldTextDropShadowColor,
                Tint = ColorUtil.FieldTextColor,

                HasBorder = true,
                BorderThickness = 2f,
                BorderColor = ColorUtil.FieldBorderColor,
                HasDropShadow = true,
                DropShadowColor = ColorUtil.FieldDropShadowColor,
                DropShadowOffset = new Vector2(4f)
            };
            

            // Called here so the panel has elements right away; currentWeapon is still null, so
            // only the name, icon container, the four common rows and the affix box are added.
            UpdateFields();
        }

        /// <summary>
        /// Used for the compare screens: only a change of the current weapon marks the panel dirty,
        /// and the other three references are always cleared, which hides their icons if
        /// CharacterScreen mode is refreshed later.
        /// </summary>
        public void SetWeapon(Weapon current)
        {
            if (currentWeapon != current)
            {
                isDirty = true;
            }
            currentWeapon = current;

            primaryWeapon = null;
            secondaryWeapon = null;
            meleeWeapon = null;
        }

        /// <summary>
        /// Marks dirty if any of the four references differs from what is stored, so repeated calls
        /// with the same weapons cost nothing until one changes.
        /// </summary>
        public void SetWeapons(
            Weapon primary,
            Weapon secondary,
            Weapon melee,
            Weapon current)
        {
            if (currentWeapon != current ||
                primaryWeapon != primary ||
                secondaryWeapon != secondary ||
                meleeWeapon != melee)
            {
                isDirty = true;
            }

            currentWeapon = current;
            primaryWeapon = primary;
            secondaryWeapon = secondary;
            meleeWeapon = melee;
        }

        /// <summary>
        /// The order matters. The mode-specific step first sets icon sizes and sprites.
        /// UpdateFields then rebuilds the stack, which also refills the icon container, and picks
        /// rows by weapon kind. UpdateStrings then fills in the text and can resize the affix box.
        /// Layout runs last so it sees those final sizes.
        /// </summary>
        public void Refresh()
        {
            if (isDirty)
            {
                switch (DisplayMode)
                {
                    case DisplayModeEnum.CharacterScreen:
                    RefreshCharacterScreen();
                    break;

                    case WeaponStatsPanel.DisplayModeEnum.CompareYourWeapon:
                    RefreshCompareScreen();
                    break;

                    case WeaponStatsPanel.DisplayModeEnum.CompareOtherWeapon:
                    RefreshCompareScreen();
                    break;

                    default:
                    break;
                }

                UpdateFields();
                UpdateStrings();
                Layout();

                isDirty = false;
            }
        }

        /// <summary>
        /// Every icon is reset to 32 first, because an earlier refresh may have enlarged a
        /// different one. The first reference that matches the current weapon is then set to 64;
        /// for example, if current is the secondary, that icon becomes 64 and the others stay 32.
        /// If none matches, all three stay small.
        /// </summary>
        private void RefreshCharacterScreen()
        {
            primaryWeaponIcon.SetSize(SMALL_ICON_SIZE);
            secondaryWeaponIcon.SetSize(SMALL_ICON_SIZE);
            meleeWeaponIcon.SetSize(SMALL_ICON_SIZE);

            if (currentWeapon == primaryWeapon)
            {
                primaryWeaponIcon.SetSize(LARGE_ICON_SIZE);
            }
            else if (currentWeapon == secondaryWeapon)
            {
                secondaryWeaponIcon.SetSize(LARGE_ICON_SIZE);
            }
            else if (currentWeapon == meleeWeapon)
            {
                meleeWeaponIcon.SetSize(LARGE_ICON_SIZE);
            }

            SetSourceRectangle(primaryWeaponIcon,primaryWeapon);
            SetSourceRectangle(secondaryWeaponIcon, secondaryWeapon);
            SetSourceRectangle(meleeWeaponIcon, meleeWeapon);
        }

        /// <summary>
        /// Visible is set on both branches because icons are reused, and one hidden for an empty
        /// slot must reappear once a weapon fills it.
        /// </summary>
        private void SetSourceRectangle(HUDIcon icon, Weapon weapon)
        {
            // if no weapon, blank the icon
            if (weapon == null)
            {
                icon.Visible = false;
                return;
            }

            icon.Visible = true;
            icon.SourceRectangle = SceneManager.Instance.CurrentScene.AssetManager.SpriteSheet.SourceRectangle(weapon.IconTextureName);
        }

        /// <summary>
        /// Shows the current weapon as one large icon; with a null current weapon the icon is
        /// hidden.
        /// </summary>
        private void RefreshCompareScreen()
        {
            SetSourceRectangle(primaryWeaponIcon, currentWeapon);
            primaryWeaponIcon.SetSize(LARGE_ICON_SIZE);
        }

        /// <summary>
        /// With no weapon the name is written, the common stat rows and affix box are emptied, and
        /// the method returns early.
        /// </summary>
        protected void UpdateStrings()
        {
            nameText.ClearString();
            if (currentWeapon == null)
            {
                nameText.Append("(No weapon)");
                damageField.FieldText.ClearString();
                forceField.FieldText.ClearString();
                firingSpeedField.FieldText.ClearString();
                dpsField.FieldText.ClearString();
                affixEffectsText.ClearString();
                affixEffectsText.Visible = false;
                return;
            }

            nameText.Append(currentWeapon.FullName);
            damageField.FieldText.ClearString();
            damageField.FieldText.AppendLong(currentWeapon.CalculateModDamageLowerBound());
            damageField.FieldText.Append(" - ");
            damageField.FieldText.AppendLong(currentWeapon.CalculateModDamageUpperBound());

            forceField.FieldText.ClearString();
            // The format "#.##" gives at most two decimals and drops the leading zero: 1.5 gives
            // "1.5", 0.456 gives ".46", and 0 gives an empty string.
            forceField.FieldText.Append(String.Format("{0:#.##}", currentWeapon.Force));

            firingSpeedField.FieldText.ClearString();
            firingSpeedField.FieldText.AppendLong(currentWeapon.RoundsPerMinute);
            firingSpeedField.FieldText.Append(" shots / min");

            dpsField.FieldText.ClearString();
            dpsField.FieldText.AppendLong(currentWeapon.ModDPS);

            if (currentWeapon is GunWeapon)
            {
                GunWeapon range = (GunWeapon)currentWeapon;

                spreadField.FieldText.ClearString();
                // Values at or below 0.01 are written as "0", which also avoids the empty string
                // that "#.##" would give for zero.
                if (range.SpreadInDegrees <= 0.01f) //if near 0, round to 0
                {
                    spreadField.FieldText.Append("0");
                }
                else
                {
                    spreadField.FieldText.Append(String.Format("{0:#.##}", range.SpreadInDegrees));
                }
                spreadField.FieldText.Append(@"°");

                clipSizeField.FieldText.ClearString();
                clipSizeField.FieldText.AppendLong(range.CalculateModClipSize());

                ammoConsumptionField.FieldText.ClearString();
                // Shows the result of GetTotalPlayerReloadAmount with the suffix "/ reload".
                ammoConsumptionField.FieldText.Append(String.Format("{0} / reload", range.GetTotalPlayerReloadAmount()));

                reloadField.FieldText.ClearString();
                reloadField.FieldText.Append(String.Format("{0:#.##} sec", range.CalculateModReloadRate()));
            }
            else if (currentWeapon is MeleeWeapon)
            {
                MeleeWeapon melee = (MeleeWeapon)currentWeapon;
                rangeField.FieldText.ClearString();
                rangeField.FieldText.Append(String.Format("{0:#.##}", melee.Range));
                rangeField.FieldText.Append(" m");
            }


            affixEffectsText.ClearString();
            // An empty effect string hides the box. Otherwise the box keeps its 400 width and its
            // height becomes the measured height of the text, before Layout places it.
            string effectString = HUDUtil.CreateEffectString(currentWeapon);
            if (effectString.Length > 0)
            {
                affixEffectsText.Append(effectString);
                affixEffectsText.SetSize(new Vector2(affixEffectsText.Size.X, affixEffectsText.MeasureString().Y));
                affixEffectsText.Visible = true;
            }
            else
            {
                affixEffectsText.Visible = false;
            }
        }

        /// <summary>
        /// The container is emptied and refilled on every call so icons from an earlier mode do not
        /// stay in it. A mode not listed in the switch leaves it empty before the stretch.
        /// </summary>
        private void UpdateIconContainer()
        {
            iconContainer.ClearElements();
            switch (DisplayMode)
            {
                case DisplayModeEnum.CharacterScreen:
                {
                    iconContainer.AddElement(primaryWeaponIcon, new AlignmentConstraints
                    {
                        AlignmentType = Alignment.Center,
                        HorizontalPad = VERTICAL_PAD * 2
                    });

                    iconContainer.AddElement(secondaryWeaponIcon, new AlignmentConstraints
                    {
                        AlignmentType = Alignment.Center,
                        HorizontalPad = VERTICAL_PAD * 2
                    });

                    iconContainer.AddElement(meleeWeaponIcon, new AlignmentConstraints
                    {
                        AlignmentType = Alignment.Center,
                        HorizontalPad = VERTICAL_PAD * 2
                    });
                }
                break;
                case DisplayModeEnum.CompareYourWeapon:
                {
                    iconContainer.AddElement(primaryWeaponIcon, new AlignmentConstraints
                    {
                        AlignmentType = Alignment.Center
                    });
                }
                break;
                case DisplayModeEnum.CompareOtherWeapon:
                {
                    iconContainer.AddElement(primaryWeaponIcon, new AlignmentConstraints
                    {
                        AlignmentType = Alignment.Center
                    });
                }
                break;
            }

            iconContainer.StretchToFitContents();
        }

        /// <summary>
        /// Rebuilds the whole stack from scratch: the name, the icons, then damage, force, firing
        /// speed and DPS, then the rows for the weapon's kind, and last the affix box. It depends
        /// on currentWeapon and DisplayMode, so it must run after those are set.
        /// </summary>
        private void UpdateFields()
        {
            ClearElements();

            AddElement(nameText, new AlignmentConstraints
            {
                AlignmentType = Alignment.Center
            });

            UpdateIconContainer();

            AddElement(iconContainer, new AlignmentConstraints
            {
                AlignmentType = Alignment.Center,
                VerticalPad = VERTICAL_PAD * 2
            });
            AddElement(damageField, new AlignmentConstraints
            {
                AlignmentType = Alignment.Center,
                VerticalPad = VERTICAL_PAD * 2
            });
            AddElement(forceField, new AlignmentConstraints
            {
                AlignmentType = Alignment.Center,
                VerticalPad = VERTICAL_PAD
            });
            AddElement(firingSpeedField, new AlignmentConstraints
            {
                AlignmentType = Alignment.Center,
                VerticalPad = VERTICAL_PAD
            });
            AddElement(dpsField, new AlignmentConstraints
            {
                AlignmentType = Alignment.Center,
                VerticalPad = VERTICAL_PAD
            });

            // A null weapon matches neither branch and gets only the common rows.
            if (currentWeapon is GunWeapon)
            {
                AddElement(spreadField, new AlignmentConstraints
                {
                    AlignmentType = Alignment.Center,
                    VerticalPad = VERTICAL_PAD
                });
                AddElement(clipSizeField, new AlignmentConstraints
                {
                    AlignmentType = Alignment.Center,
                    VerticalPad = VERTICAL_PAD
                });

                // A GunWeapon whose WeaponType is not Primary still shows spread, clip size and
                // reload, but not ammo consumption.
                if (currentWeapon.WeaponType == CarryTypeEnum.Primary)
                {
                    AddElement(ammoConsumptionField, new AlignmentConstraints
                {
                    AlignmentType = Alignment.Center,
                    VerticalPad = VERTICAL_PAD
                });
                }

                AddElement(reloadField, new AlignmentConstraints
                {
                    AlignmentType = Alignment.Center,
                    VerticalPad = VERTICAL_PAD
                });
            }
            else if (currentWeapon is MeleeWeapon)
            {
                AddElement(rangeField, new AlignmentConstraints
                {
                    AlignmentType = Alignment.Center,
                    VerticalPad = VERTICAL_PAD
                });
            }

            AddElement(affixEffectsText, new AlignmentConstraints
            {
                AlignmentType = Alignment.Center,
                VerticalPad = VERTICAL_PAD * 2
            });
        }

        /// <summary>
        /// Tints each shared stat's label. Comparisons written v1.CompareTo(v2) treat a higher
        /// value as better (damage, DPS, force, clip size, melee range). Those written
        /// v2.CompareTo(v1) treat a lower value as better (fire rate, spread, ammo consumption,
        /// reload rate). Rows that only one weapon's kind has are not touched, so mixing a gun with
        /// a melee weapon leaves their earlier colour.
        /// </summary>
        public void CompareTo(Weapon otherWeapon)
        {
            if (currentWeapon == null || otherWeapon == null) return;

            //calc avg damage
            float damage1 = (currentWeapon.CalculateModDamageLowerBound() + currentWeapon.CalculateModDamageUpperBound()) / 2.0f;
            // Damage is compared by the midpoint of each range; for example, 10–20 against 8–12
            // compares 15 with 10, and the current weapon's label turns green.
            float damage2 = (otherWeapon.CalculateModDamageLowerBound() + otherWeapon.CalculateModDamageUpperBound()) / 2.0f;

            damageField.LabelText.BackgroundColor = GetColor<float>(damage1, damage2, (v1,v2) => { return v1.CompareTo(v2); });

            firingSpeedField.LabelText.BackgroundColor = GetColor<float>(currentWeapon.CalculateModFireRate(), otherWeapon.CalculateModFireRate(), (v1, v2) => { return v2.CompareTo(v1); });
            dpsField.LabelText.BackgroundColor = GetColor<int>(currentWeapon.ModDPS, otherWeapon.ModDPS, (v1, v2) => { return v1.CompareTo(v2); });
            forceField.LabelText.BackgroundColor = GetColor<float>(currentWeapon.Force, otherWeapon.Force, (v1, v2) => { return v1.CompareTo(v2); });


            if (currentWeapon is GunWeapon && otherWeapon is GunWeapon)
            {
                GunWeapon range1 = (GunWeapon)currentWeapon;
                GunWeapon range2 = (GunWeapon)otherWeapon;

                spreadField.LabelText.BackgroundColor = GetColor<float>(range1.Spread, range2.Spread, (v1, v2) => { return v2.CompareTo(v1); });
                clipSizeField.LabelText.BackgroundColor = GetColor<int>(range1.CalculateModClipSize(), range2.CalculateModClipSize(), (v1, v2) => { return v1.CompareTo(v2); });
                ammoConsumptionField.LabelText.BackgroundColor = GetColor<int>(range1.GetTotalPlayerReloadAmount(), range2.GetTotalPlayerReloadAmount(), (v1, v2) => { return v2.CompareTo(v1); });
                reloadField.LabelText.BackgroundColor = GetColor<float>(range1.CalculateModReloadRate(), range2.CalculateModReloadRate(), (v1, v2) => { return v2.CompareTo(v1); });
            }
            else if (currentWeapon is MeleeWeapon && otherWeapon is MeleeWeapon)
            {
                MeleeWeapon melee1 = (MeleeWeapon)currentWeapon;
                MeleeWeapon melee2 = (MeleeWeapon)otherWeapon;

                rangeField.LabelText.BackgroundColor = GetColor<float>(melee1.Range, melee2.Range, (v1, v2) => { return v1.CompareTo(v2); });
            }
        }

        /// <summary>
        /// Returns every row's label to the neutral background, including rows CompareTo skipped,
        /// so a later comparison starts from a uniform state.
        /// </summary>
        public void ResetColors()
        {
            Color neutralColor = ColorUtil.LabelBackgroundColor;

            damageField.LabelText.BackgroundColor = neutralColor;
            firingSpeedField.LabelText.BackgroundColor = neutralColor;
            dpsField.LabelText.BackgroundColor = neutralColor;
            spreadField.LabelText.BackgroundColor = neutralColor;
            clipSizeField.LabelText.BackgroundColor = neutralColor;
            ammoConsumptionField.LabelText.BackgroundColor = neutralColor;
            reloadField.LabelText.BackgroundColor = neutralColor;
            rangeField.LabelText.BackgroundColor = neutralColor;
            forceField.LabelText.BackgroundColor = neutralColor;
        }

        /// <summary>
        /// The delegate decides which direction counts as better, so the method stays the same for
        /// all stats and callers swap the arguments where a lower value wins.
        /// </summary>
        protected Color GetColor<T>(T val1, T val2, Comparison<T> comparison)
        {
            // comparison between val1 and val2
            // > 0, green
            // < 0, red
            // = 0, neutral
            Color betterColor = Color.LightGreen;
            Color nullColor = Color.DarkKhaki;
            Color worseColor = Color.PaleVioletRed;

            int result = comparison.Invoke(val1, val2);

            if (result > 0) return betterColor;
            else if (result < 0) return worseColor;

            return nullColor;
        }

        /// <summary>
        /// Returns the weapon whose stats are shown, which can be null.
        /// </summary>
        internal Weapon GetWeapon()
        {
            return currentWeapon;
        }
    }
}
