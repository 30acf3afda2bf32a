/*
 * Builds a HUD panel with four attribute blocks (dexterity, strength, vitality, defense) and an
 * unspent-points row, and fills them with text on demand. The constructor lays everything out
 * once. Each block is a SinglePlayerStatPanel whose label names the attribute and whose right side
 * holds a stack of derived-stat rows. UpdateStrings clears and rewrites every field from a
 * PlayerStats object. It reads damage ranges and accuracy from the weapons stored by SetWeapons,
 * so SetWeapons must run first for current weapons to show. A missing weapon or a negative ammo
 * cap is shown as ---.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GameStateManagement;
using Microsoft.Xna.Framework.Content;
using ZomLib.Stats;
using ZomLib.Weapons;
using HUD;
using ZomDataTypes;
using Core;

namespace ZomLib.HUD
{
    public class PlayerStatsPanel : HUDStackContainer
    {
        protected static int BUTTON_SIZE = 30;


        /// <summary>
        /// These weapons are held only for display. Each stays null until SetWeapons assigns it,
        /// and a null weapon shows as --- in its row.
        /// </summary>
        protected Weapon primaryWeapon = null;
        protected Weapon secondaryWeapon = null;
        protected Weapon meleeWeapon = null;

        #region All the junk for the dex, play around with it to adjust the size of the backgrounds and shit

        protected SinglePlayerStatPanel dexStatPanel;
        public SinglePlayerStatPanel DexStatPanel
        {
            get { return dexStatPanel; }
        }

        protected HUDStackContainer dexContainer;
        protected HUDTextField primaryDamageField;
        protected HUDTextField secondaryDamageField;
        protected HUDTextField accuracyField;

        #endregion

        #region All the junk for the Str

        protected SinglePlayerStatPanel strStatPanel;
        public SinglePlayerStatPanel StrStatPanel
        {
            get { return strStatPanel; }
        }

        protected HUDStackContainer strContainer;
        protected HUDTextField meleeDamageField;
        protected HUDTextField ammoCapacityField;

        #endregion

        #region All the junk for the Vit

        protected SinglePlayerStatPanel vitStatPanel;
        public SinglePlayerStatPanel VitStatPanel
        {
            get { return vitStatPanel; }
        }


        protected HUDStackContainer vitContainer;
        protected HUDTextField maxHealthField;
        protected HUDTextField healthRegenField;

        #endregion

        #region All the junk for the Defense

        protected SinglePlayerStatPanel defStatPanel;
        public SinglePlayerStatPanel DefStatPanel
        {
            get { return defStatPanel; }
        }

        protected HUDStackContainer defContainer;
        protected HUDTextField defenseRatingField;
        protected HUDTextField massField;

        #endregion


        protected HUDTextField pointsField;

        /// <summary>
        /// The outer container is 510 by 380, and every attribute block is also 510 wide, so the
        /// blocks span its full width and are stacked with VerticalPad gaps between them.
        /// </summary>
        public PlayerStatsPanel() :
            base(new Vector2(510f, 380f), true)
        {
            // Every derived-stat row shares these widths, giving 140 + 120 = 260 per row. Row
            // heights come from the font's line height measured below.
            int labelWidth = 140;
            int fieldWidth = 120;

            //Dont edit dis
            Vector2 spaceSize = GameStateManagement.ScreenManager.Instance.HudManager.HudFont14.MeasureString("W");

            #region Constuct the Points Box

            // The points row is built by hand rather than through HUDUtil.CreateField. It uses a
            // 200-wide label and a 50-wide field, both one font line tall, which is why its
            // borders, colors and drop shadows are all set explicitly.
            pointsField = new HUDTextField(
                GameStateManagement.ScreenManager.Instance.HudManager.HudFont14,
                new Vector2(200f, spaceSize.Y),
                string.Empty,
                new Vector2(50f, spaceSize.Y),
                string.Empty,
                false);
            pointsField.LabelText.Append("Points Available:");
            pointsField.LabelText.BackgroundColor = ColorUtil.LabelBackgroundColor;
            pointsField.LabelText.TextAlignment = HUDText.TextAlignmentEnum.Center;
            pointsField.LabelText.HasBorder = true;
            pointsField.LabelText.BorderColor = ColorUtil.LabelBorderColor;
            pointsField.LabelText.BorderThickness = 2f;
            pointsField.LabelText.Tint = ColorUtil.LabelTextColor;
            pointsField.LabelText.TextDropShadowColor = ColorUtil.LabelTextDropShadowColor;
            pointsField.LabelText.HasDropShadow = true;
            pointsField.LabelText.DropShadowColor = ColorUtil.LabelDropShadowColor;
            pointsField.LabelText.DropShadowOffset = new Vector2(4);

            // The field half mirrors the label's styling using field colors. UpdateStrings later
            // swaps its tint, and the label background, whenever points are unspent.
            pointsField.FieldText.BackgroundColor = ColorUtil.FieldBackgroundColor;
            pointsField.FieldText.TextAlignment = HUDText.TextAlignmentEnum.Center;
            pointsField.FieldText.HasBorder = true;
            pointsField.FieldText.BorderColor = ColorUtil.FieldBorderColor;
            pointsField.FieldText.BorderThickness = 2f;
            pointsField.FieldText.Tint = ColorUtil.FieldTextColor;
            pointsField.FieldText.TextDropShadowColor = ColorUtil.FieldTextDropShadowColor;
            pointsField.FieldText.HasDropShadow = true;
            pointsField.FieldText.DropShadowColor = ColorUtil.FieldDropShadowColor;
            pointsField.FieldText.DropShadowOffset = new Vector2(4);          
            #endregion

            #region Construct the dex box

            // The dexterity block is 100 tall, while the other blocks are 80, because it holds
            // three rows instead of two.
            dexStatPanel = new SinglePlayerStatPanel(new Vector2(510f, 100f));

            dexStatPanel.StatTextField.LabelText.Append("Dexterity");

            primaryDamageField = HUDUtil.CreateField(
                "Primary Dmg:",
                new Vector2(labelWidth, spaceSize.Y),
                new Vector2(fieldWidth, spaceSize.Y));

            secondaryDamageField = HUDUtil.CreateField(
                "Sidearm Dmg:",
                new Vector2(labelWidth, spaceSize.Y),
                new Vector2(fieldWidth, spaceSize.Y));

            accuracyField = HUDUtil.CreateField(
                "Accuracy:",
                new Vector2(labelWidth, spaceSize.Y),
                new Vector2(fieldWidth, spaceSize.Y));

            // The container takes the block's right-side width. Only this container calls
            // StretchToFitContents; the strength, vitality and defense containers keep the fixed
            // 60 height given to them.
            dexContainer = new HUDStackContainer(
                new Vector2(dexStatPanel.RightSide.Size.X, 80f),
                true);
            // The first row gets no VerticalPad; each later row adds a 5 gap above itself.
            dexContainer.AddElement(primaryDamageField, new AlignmentConstraints() { AlignmentType = Alignment.Center }); //default
            dexContainer.AddElement(secondaryDamageField, new AlignmentConstraints() { AlignmentType = Alignment.Center, VerticalPad = 5f });
            dexContainer.AddElement(accuracyField, new AlignmentConstraints() { AlignmentType = Alignment.Center, VerticalPad = 5f });
            dexContainer.StretchToFitContents();

            dexStatPanel.RightSide.AddElement(
                dexContainer, 
                new AlignmentConstraints() { AlignmentType = Alignment.Center });

            #endregion

            #region Construct the Strength box

            strStatPanel = new SinglePlayerStatPanel(new Vector2(510f, 80f));

            strStatPanel.StatTextField.LabelText.Append("Strength");

            meleeDamageField = HUDUtil.CreateField(
                "Melee Dmg:",
                new Vector2(labelWidth, spaceSize.Y),
                new Vector2(fieldWidth, spaceSize.Y));

            ammoCapacityField = HUDUtil.CreateField(
                "Max Ammo:",
                new Vector2(labelWidth, spaceSize.Y),
                new Vector2(fieldWidth, spaceSize.Y));

            strContainer = new HUDStackContainer(
                new Vector2(strStatPanel.RightSide.Size.X, 60f),
                true);
            strContainer.AddElement(meleeDamageField, 
                new AlignmentConstraints() { AlignmentType = Alignment.Center, VerticalPad = 5f });
            strContainer.AddElement(ammoCapacityField, 
                new AlignmentConstraints() { AlignmentType = Alignment.Center, VerticalPad = 5f });

            strStatPanel.RightSide.AddElement(
                strContainer,
                new AlignmentConstraints() { AlignmentType = Alignment.Center }); 

            #endregion

            #region Construct the Vitality box

            vitStatPanel = new SinglePlayerStatPanel(new Vector2(510f, 80f));

            vitStatPanel.StatTextField.LabelText.Append("Vitality");

            maxHealthField = HUDUtil.CreateField(
                "Max HP:",
                new Vector2(labelWidth, spaceSize.Y),
                new Vector2(fieldWidth, spaceSize.Y));

            healthRegenField = HUDUtil.CreateField(
                "Regen:",
                new Vector2(labelWidth, spaceSize.Y),
                new Vector2(fieldWidth, spaceSize.Y));

            // The width is taken from the strength block's right side, and every block is
            // constructed 510 wide.
            vitContainer = new HUDStackContainer(
                new Vector2(strStatPanel.RightSide.Size.X, 60f),
                true);
            vitContainer.AddElement(maxHealthField,
                new AlignmentConstraints() { AlignmentType = Alignment.Center, VerticalPad = 5f });
            vitContainer.AddElement(healthRegenField,
                new AlignmentConstraints() { AlignmentType = Alignment.Center, VerticalPad = 5f });

            vitStatPanel.RightSide.AddElement(
                vitContainer,
                new AlignmentConstraints() { AlignmentType = Alignment.Center });

            #endregion

            #region Construct the Defense box

            defStatPanel = new SinglePlayerStatPanel(new Vector2(510f, 80f));

            defStatPanel.StatTextField.LabelText.Append("Defense");

            defenseRatingField = HUDUtil.CreateField(
                "Defense:",
                new Vector2(labelWidth, spaceSize.Y),
                new Vector2(fieldWidth, spaceSize.Y));

            massField = HUDUtil.CreateField(
                "Mass:",
                new Vector2(labelWidth, spaceSize.Y),
                new Vector2(fieldWidth, spaceSize.Y));

            defContainer = new HUDStackContainer(
                new Vector2(strStatPanel.RightSide.Size.X, 60f),
                true);
            defContainer.AddElement(defenseRatingField,
                new AlignmentConstraints() { AlignmentType = Alignment.Center, VerticalPad = 5f });
            defContainer.AddElement(massField,
                new AlignmentConstraints() { AlignmentType = Alignment.Center, VerticalPad = 5f });

            defStatPanel.RightSide.AddElement(
                defContainer,
                new AlignmentConstraints() { AlignmentType = Alignment.Center });

            #endregion
            
            //add it all to the hud container
            AddElement(
                dexStatPanel,
                new AlignmentConstraints() { AlignmentType = Alignment.Center });
            AddElement(
                strStatPanel,
                new AlignmentConstraints() { AlignmentType = Alignment.Center, VerticalPad = 10f });
            AddElement(
                vitStatPanel,
                new AlignmentConstraints() { AlignmentType = Alignment.Center, VerticalPad = 10f });
            AddElement(
                defStatPanel,
                new AlignmentConstraints() { AlignmentType = Alignment.Center, VerticalPad = 10f });
            // The points row sits last, aligned CenterLeft with a 15 gap, and it is the only
            // element allowed to extend outside the safe area.
            AddElement(pointsField,
                new AlignmentConstraints() { AlignmentType = Alignment.CenterLeft,
                    VerticalPad = 15f, AllowOutsideSafeArea = true});

        }

        /// <summary>
        /// Each field is cleared before anything is appended to it, so repeated calls replace the
        /// text instead of extending it. Values come straight from the stats passed in, plus the
        /// weapons stored by SetWeapons.
        /// </summary>
        public void UpdateStrings(PlayerStats stats)
        {
            //dex strings

            dexStatPanel.StatTextField.FieldText.ClearString();
            dexStatPanel.StatTextField.FieldText.AppendLong(stats.Dexterity);

            primaryDamageField.FieldText.ClearString();
            secondaryDamageField.FieldText.ClearString();
            accuracyField.FieldText.ClearString();
            if (primaryWeapon != null)
            {
                // Shows the weapon's lower and upper final damage as a range; for example, bounds
                // of 12 and 18 read "12 - 18".
                primaryDamageField.FieldText.AppendLong(primaryWeapon.CalculateFinalDamageLowerBound());
                primaryDamageField.FieldText.Append(" - ");
                primaryDamageField.FieldText.AppendLong(primaryWeapon.CalculateFinalDamageUpperBound());
            }
            else
            {
                primaryDamageField.FieldText.Append("---");
            }
            if (secondaryWeapon != null)
            {
                secondaryDamageField.FieldText.AppendLong(secondaryWeapon.CalculateFinalDamageLowerBound());
                secondaryDamageField.FieldText.Append(" - ");
                secondaryDamageField.FieldText.AppendLong(secondaryWeapon.CalculateFinalDamageUpperBound());
            }
            else
            {
                secondaryDamageField.FieldText.Append("---");
            }
            // Accuracy is read from the primary weapon's owner, so it needs a primary weapon even
            // though the value is a character penalty.
            if (primaryWeapon != null)
            {
                float penaltyRad = primaryWeapon.Owner.GetCharacterAccuracyPenalty();
                float penalty = MathHelper.ToDegrees(penaltyRad);
                // The penalty is converted from radians to degrees and then shown as 100 minus
                // that value. For example, 0.0873 rad is about 5 degrees, which displays as "95%".
                float displaypenalty = (1.0f - (penalty / 100.0f)) * 100.0f;
                accuracyField.FieldText.Append(String.Format("{0:#.##}%", displaypenalty));
            }
            else
            {
                accuracyField.FieldText.Append("---");
            }

            //str strings
            strStatPanel.StatTextField.FieldText.ClearString();
            strStatPanel.StatTextField.FieldText.AppendLong(stats.Strength);

            meleeDamageField.FieldText.ClearString();
            ammoCapacityField.FieldText.ClearString();
            if (meleeWeapon != null)
            {
                meleeDamageField.FieldText.AppendLong(meleeWeapon.CalculateFinalDamageLowerBound());
                meleeDamageField.FieldText.Append(" - ");
                meleeDamageField.FieldText.AppendLong(meleeWeapon.CalculateFinalDamageUpperBound());
            }
            else
            {
                meleeDamageField.FieldText.Append("---");
            }
            // A negative primary ammo cap is treated as having no capacity and shows ---; zero and
            // above print as a number.
            int maxAmmo = stats.GetMaxAmmo(AmmoTypeEnum.Primary);
            if (maxAmmo < 0)
            {
                ammoCapacityField.FieldText.Append("---");
            }
            else
            {
                ammoCapacityField.FieldText.AppendLong(maxAmmo);
            }

            //vit strings
            vitStatPanel.StatTextField.FieldText.ClearString();
            vitStatPanel.StatTextField.FieldText.AppendLong(stats.Vitality);

            maxHealthField.FieldText.ClearString();
            healthRegenField.FieldText.ClearString();
            // The int cast drops the fraction, so a MaxHealth of 99.7 displays as 99.
            maxHealthField.FieldText.AppendLong((int)stats.MaxHealth);
            // The rate is computed from Vitality with a second argument of 1f and shown with up to
            // two decimals, so 2.25 reads "2.25/sec".
            float regenRate = CalcUtil.GetHealthRegenAmount(stats.Vitality, 1f);
            healthRegenField.FieldText.Append(string.Format("{0:#.##}/sec", regenRate));

            //def strings
            defStatPanel.StatTextField.FieldText.ClearString();
            defStatPanel.StatTextField.FieldText.AppendLong(stats.Defense);

            defenseRatingField.FieldText.ClearString();
            massField.FieldText.ClearString();

            // The raw Defense attribute is turned into a rating through CalcUtil, and that rating
            // is shown as a whole number.
            int dr = CalcUtil.GetDefenseFromDef(stats.Defense);

            defenseRatingField.FieldText.AppendLong(dr);
            // Mass is printed with up to two decimals, so 80.456 reads "80.46 kg".
            massField.FieldText.Append(String.Format("{0:#.##} kg", stats.Mass));

            //unspent points! update last to make strings look pl0x0rish

            pointsField.FieldText.ClearString();
            // The points row is written last, after all the attribute blocks.
            pointsField.FieldText.AppendLong(stats.UnspentPoints);
            // Any unspent points switch the label background and the field tint to the selected
            // color. Zero restores the normal label and field colors.
            if (stats.UnspentPoints > 0)
            {
                pointsField.LabelText.BackgroundColor = ColorUtil.SelectedFieldColor;
                pointsField.FieldText.Tint = ColorUtil.SelectedFieldColor;
            }
            else
            {
                pointsField.LabelText.BackgroundColor = ColorUtil.LabelBackgroundColor;
                pointsField.FieldText.Tint = ColorUtil.FieldTextColor;
            }
        }

        
        /// <summary>
        /// Only the references are stored here; the displayed text does not change until the next
        /// UpdateStrings call. Any argument may be null, and that row then shows ---.
        /// </summary>
        internal void SetWeapons(Weapon primary, Weapon secondary, Weapon melee)
        {
            primaryWeapon = primary;
            secondaryWeapon = secondary;
            meleeWeapon = melee;
        }
    }
}
