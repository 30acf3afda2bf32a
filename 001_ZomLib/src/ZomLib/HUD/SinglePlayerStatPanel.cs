/*
 * Builds a stat panel from three columns added in order. The first is a 60-wide container holding
 * a hidden select button, the second a 165-wide stack holding one styled two-part text field, and
 * the third a 285-wide container that gets no elements here. Every column takes the panel's full
 * height, and the button, text field and both sides are exposed through read-only properties.
 */
using ZomLib.Input;
using ZomLib.Stats;
using HUD;
using Microsoft.Xna.Framework;
using GameStateManagement;

namespace ZomLib.HUD {
    public class SinglePlayerStatPanel : HUDStackContainer {
        protected static int PLUS_BUTTON_SIZE = 30;
        protected static int SELECT_BUTTON_SIZE = 48;

        protected HUDContainer selectionContainer;
        protected HUDButton selectButton;

        protected HUDStackContainer leftSide;
        protected HUDContainer rightSide;

        protected HUDButton plusButton;
        protected HUDTextField statTextField;

        public HUDTextField StatTextField {
            get {
                return statTextField;
            }
        }

        public HUDButton SelectButton {
            get {
                return selectButton;
            }
        }

        public HUDStackContainer LeftSide {
            get {
                return leftSide;
            }
        }

        public HUDContainer RightSide {
            get {
                return rightSide;
            }
        }

        public SinglePlayerStatPanel(Vector2 size) : base(size, false) {
            // This is read only once, at construction, so the select button icon stays the same if
            // the input device changes later.
            bool usingGamepad = InputManager.Instance.IsUsingGamepad();

            int fieldWidth = 110;
            int labelWidth = 70;
            // Heights come from measuring the letter W in each HUD font, so the text field's
            // height follows the fonts rather than fixed numbers.
            Vector2 TEXT_SIZE = ScreenManager.Instance.HudManager.HudFont14.MeasureString("W");
            Vector2 HEIGHT_MEASURE = ScreenManager.Instance.HudManager.HudFont24.MeasureString("W");

            BackgroundColor = ColorUtil.BackgroundColor;

            // Each column takes its height from GetSize(), so it matches the size given to the
            // base constructor.
            selectionContainer = new HUDContainer(new Vector2(60, GetSize().Y));
            selectButton = HUDUtil.CreateButton(new Vector2(SELECT_BUTTON_SIZE), usingGamepad ? "xboxControllerButtonA" : "button_plus");
            // The button starts hidden and can be shown through SelectButton.
            selectButton.Visible = false;
            selectionContainer.AddElement(selectButton, new AlignmentConstraints { AlignmentType = Alignment.Center });

            leftSide = new HUDStackContainer(new Vector2(165, GetSize().Y), false);
            rightSide = new HUDContainer(new Vector2(285, GetSize().Y));

            plusButton = HUDUtil.CreateButton(new Vector2(PLUS_BUTTON_SIZE), "button_plus");
            // One size pairs fieldWidth 110 with the HudFont14 W height, and the other pairs
            // labelWidth 70 with the HudFont24 W height; both texts start empty.
            statTextField = new HUDTextField(ScreenManager.Instance.HudManager.HudFont14, new Vector2(fieldWidth, TEXT_SIZE.Y), string.Empty,
                new Vector2(labelWidth, HEIGHT_MEASURE.Y), string.Empty, true);

            // Style the TextField
            statTextField.LabelText.BackgroundColor = ColorUtil.LabelBackgroundColor;
            // The label and the field get the same centring, border thickness and drop shadow
            // offset and differ only in colours; only the field text switches to HudFont24.
            statTextField.LabelText.TextAlignment = HUDText.TextAlignmentEnum.Center;
            statTextField.LabelText.HasBorder = true;
            statTextField.LabelText.BorderColor = ColorUtil.LabelBorderColor;
            statTextField.LabelText.BorderThickness = 2;
            statTextField.LabelText.Tint = ColorUtil.LabelTextColor;
            statTextField.LabelText.TextDropShadowColor = ColorUtil.LabelTextDropShadowColor;
            statTextField.LabelText.HasDropShadow = true;
            statTextField.LabelText.DropShadowColor = ColorUtil.LabelDropShadowColor;
            statTextField.LabelText.DropShadowOffset = new Vector2(4);

            statTextField.FieldText.BackgroundColor = ColorUtil.FieldBackgroundColor;
            statTextField.FieldText.TextAlignment = HUDText.TextAlignmentEnum.Center;
            statTextField.FieldText.HasBorder = true;
            statTextField.FieldText.BorderColor = ColorUtil.FieldBorderColor;
            statTextField.FieldText.BorderThickness = 2;
            statTextField.FieldText.Tint = ColorUtil.FieldTextColor;
            statTextField.FieldText.TextDropShadowColor = ColorUtil.FieldTextDropShadowColor;
            statTextField.FieldText.HasDropShadow = true;
            statTextField.FieldText.DropShadowColor = ColorUtil.FieldDropShadowColor;
            statTextField.FieldText.DropShadowOffset = new Vector2(4);
            statTextField.FieldText.Font = ScreenManager.Instance.HudManager.HudFont24;

            // The text field is centred in the left column with a horizontal pad of 5.
            leftSide.AddElement(statTextField, new AlignmentConstraints { AlignmentType = Alignment.Center, HorizontalPad = 5 });

            // The columns are added as selection, left side and right side, for a combined width
            // of 60 + 165 + 285 = 510.
            AddElement(selectionContainer);
            AddElement(leftSide);
            AddElement(rightSide);
        }

        /// <summary>
        /// Refreshes the layout of the widget.
        /// </summary>
        public override void Layout() {
            // This only defers to the base layout; the panel adds no layout of its own.
            base.Layout();
        }
    }
}
