/*
 * Builds and refreshes a HUD panel that shows the player's name above level, health and experience
 * fields. The constructor lays out the child elements once. UpdateStrings then rewrites their text
 * from a PlayerStats snapshot, and it must be called again whenever the stats change, because
 * nothing here reads them on its own.
 */
namespace ZomLib.HUD
{
    using GameStateManagement;
    using global::HUD;
    using Microsoft.Xna.Framework;
    using Stats;

    public class PlayerInfoPanel: HUDStackContainer
    {
        protected static int XP_BAR_THICKNESS = 20;
        /// <summary>
        /// Gap placed above each stat field when it is added to the stack.
        /// </summary>
        protected static int VERTICAL_PAD_BETWEEN_FIELDS = 6;

        protected HUDContainer nameContainer;
        protected HUDText nameText;
        protected HUDTextField levelField;
        protected HUDTextField hpField;
        protected HUDTextField xpField;
        protected HUDTextField toNextLevelField;

        public PlayerInfoPanel()
            : base(new Vector2(510, 160), true)
        {
            var fieldStartX = 200;
            var fieldNameWidth = 200;
            // The height of "W" in HudFont14 gives every field a row height that matches one line
            // of that font.
            var fontSize = ScreenManager.Instance.HudManager.HudFont14.MeasureString("W");

            // The name box is 430 by 50, narrower than the 510-wide panel, so the centred box
            // leaves a margin on both sides.
            nameContainer = new HUDContainer(new Vector2(430, 50))
                {
                    BackgroundColor = ColorUtil.FieldBackgroundColor,
                    HasBorder =  true,
                    BorderThickness = 2,
                    BorderColor = Color.Black
                };
            nameText = HUDUtil.CreateText(ScreenManager.Instance.HudManager.HudFont24, 15);
            nameText.Tint = ColorUtil.FieldTextColor;
            nameText.TextDropShadowColor = ColorUtil.FieldTextDropShadowColor;
            // All four fields are built from the same two size vectors, so they have identical
            // dimensions.
            levelField = HUDUtil.CreateField("Level: ", new Vector2(fieldStartX, fontSize.Y), new Vector2(fieldNameWidth, fontSize.Y));
            hpField = HUDUtil.CreateField("HP: ", new Vector2(fieldStartX, fontSize.Y), new Vector2(fieldNameWidth, fontSize.Y));
            xpField = HUDUtil.CreateField("Experience: ", new Vector2(fieldStartX, fontSize.Y), new Vector2(fieldNameWidth, fontSize.Y));
            toNextLevelField = HUDUtil.CreateField("To Next Level: ", new Vector2(fieldStartX, fontSize.Y), new Vector2(fieldNameWidth, fontSize.Y));

            // Children are added in this order: name box, level, HP, experience, each centred with
            // its vertical pad.
            AddElement(nameContainer, new AlignmentConstraints()
            {
                AlignmentType = Alignment.Center,
                VerticalPad = 5
            });
            nameContainer.AddElement(nameText, new AlignmentConstraints()
                {
                    AlignmentType = Alignment.Center,
                    AllowOutsideSafeArea = true
                });
            AddElement(levelField, new AlignmentConstraints
            {
                AlignmentType = Alignment.Center,
                VerticalPad = VERTICAL_PAD_BETWEEN_FIELDS
            });
            AddElement(hpField, new AlignmentConstraints
                {
                    AlignmentType = Alignment.Center,
                    VerticalPad = VERTICAL_PAD_BETWEEN_FIELDS
                });
            AddElement(xpField, new AlignmentConstraints
                {
                    AlignmentType = Alignment.Center,
                    VerticalPad = VERTICAL_PAD_BETWEEN_FIELDS
                });
        }

        /// <summary>
        /// Each field is cleared before anything is appended, so repeated calls replace the text
        /// instead of adding to it. For example, HP renders as "45 / 100" for Health 45 and
        /// MaxHealth 100.
        /// </summary>
        public void UpdateStrings(PlayerStats stats)
        {
            nameText.ClearString();
            nameText.Append(stats.PlayerChosenName);

            levelField.FieldText.ClearString();
            levelField.FieldText.AppendLong(stats.CurrentLevel);

            hpField.FieldText.ClearString();
            hpField.FieldText.AppendLong(stats.Health);
            hpField.FieldText.Append(" / ");
            hpField.FieldText.AppendLong(stats.MaxHealth);

            xpField.FieldText.ClearString();
            xpField.FieldText.AppendLong(stats.CurrentXP);
            xpField.FieldText.Append(" / ");
            xpField.FieldText.AppendLong(stats.NextLevelXP);

            toNextLevelField.FieldText.ClearString();
            toNextLevelField.FieldText.AppendLong(stats.XPToNextLevel);
        }
    }        
}
