/*
 * Builds one 575 by 55 menu row for a saved-character slot. The left three quarters hold the name
 * and an "Endless Mode" label, and the right quarter holds a vertical stack with the level and
 * floor lines. The constructor stores the save data, builds the element tree in Setup, and then
 * fills the text in UpdateText, which ends by calling Layout. The floor text and the endless-mode
 * state come from the SceneManager singleton. OnDeleted raises the Deleted event so listeners
 * learn that this slot was deleted.
 */
using System;
using System.Linq;
using HUD;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameStateManagement;

namespace ZomLib.Screens
{
    //Expect a width of the menu to be 575, and height 55?
    public class CharacterSlotMenuEntry : ZomMenuEntry
    {
        //A bunch of events stuff
        public event EventHandler<PlayerIndexEventArgs> Deleted;

        /// <summary>
        /// Holds the name and the endless label, and is added to this entry at the centre-left.
        /// </summary>
        protected HUDContainer leftSideContainer;

        protected HUDContainer rightSideContainer;

        /// <summary>
        /// Sits inside rightSideContainer and stacks the level line above the floor line.
        /// </summary>
        protected HUDStackContainer detailsContainer;
        
        protected HUDText charNameText;
        protected HUDText endlessModeText;
        
        protected HUDText charLevelText;
        protected HUDText charFloorText;

        protected SpriteFont nameFont;
        protected SpriteFont detailsFont;

        public PlayerSaveData PlayerSaveData { get; set; }

        public CharacterSlotMenuEntry(SpriteFont nameFont, SpriteFont detailsFont, int menuOrder, PlayerSaveData playerData)
            : base(new Vector2(575, 55), menuOrder)
        {
            PlayerSaveData = playerData;
            this.nameFont = nameFont;
            this.detailsFont = detailsFont;
            // Setup has to run before UpdateText, because UpdateText writes into the HUDText
            // fields and those stay null until Setup creates them.
            Setup();
            UpdateText();
        }

        protected void Setup()
        {
            // With the base size of 575 by 55 this is 431.25 by 55, and the right side is 143.75
            // by 55, so the two halves together span the whole row.
            leftSideContainer = new HUDContainer(new Vector2(3.0f * this.Size.X / 4.0f, this.Size.Y));
            Vector2 nameBackgroundSize = nameFont.MeasureString(PlayerSaveData.Player.Stats.PlayerChosenName);

            charNameText = new HUDText(nameFont, nameBackgroundSize);
            charNameText.Tint = Color.Black;
            charNameText.TextDropShadowColor = Color.DarkGray;
            charNameText.TextAlignment = HUDText.TextAlignmentEnum.Center;
            Vector2 endlessBackgroundSize = detailsFont.MeasureString("Endless\nMode");

            // The endless text is split over two lines so it can sit beside the centred name.
            endlessModeText = new HUDText(detailsFont, endlessBackgroundSize);
            endlessModeText.AppendLine("Endless");
            endlessModeText.Append("Mode");
            endlessModeText.Tint = Color.DarkGoldenrod;
            endlessModeText.HasTextDropShadow = true;
            endlessModeText.TextDropShadowColor = Color.Black;
            endlessModeText.TextAlignment = HUDText.TextAlignmentEnum.Left;

            leftSideContainer.AddElement(charNameText, new AlignmentConstraints() { AlignmentType = Alignment.Center });
            leftSideContainer.AddElement(endlessModeText, new AlignmentConstraints() { AlignmentType = Alignment.CenterLeft ,  AllowOutsideSafeArea = true });

            rightSideContainer = new HUDContainer(new Vector2(this.Size.X / 4.0f, this.Size.Y));

            

            detailsContainer = new HUDStackContainer(rightSideContainer.Size, /*isVertical=*/true);

            // The text is measured with a two-digit sample so the element is big enough for levels
            // up to 99.
            Vector2 detailsBackgroundSize = detailsFont.MeasureString("Level: 99");
            charLevelText = new HUDText(detailsFont, detailsBackgroundSize);
            charLevelText.Tint = Color.Black;
            charLevelText.TextDropShadowColor = Color.DarkGray;
            charLevelText.TextAlignment = HUDText.TextAlignmentEnum.Center;

            Vector2 floorBackgroundSize = detailsFont.MeasureString("Floor: 99");
            charFloorText = new HUDText(detailsFont, floorBackgroundSize);
            charFloorText.Tint = Color.Black;
            charFloorText.TextDropShadowColor = Color.DarkGray;
            charFloorText.TextAlignment = HUDText.TextAlignmentEnum.Center;

            detailsContainer.AddElement(charLevelText, new AlignmentConstraints() { AlignmentType = Alignment.Center });
            detailsContainer.AddElement(charFloorText, new AlignmentConstraints() { AlignmentType = Alignment.Center });

            detailsContainer.StretchToFitContents();

            // The two side containers are attached to the entry first, and then the details stack
            // is placed in the centre of the right side.
            AddElement(leftSideContainer, new AlignmentConstraints() { AlignmentType = Alignment.CenterLeft });
            AddElement(rightSideContainer, new AlignmentConstraints() { AlignmentType = Alignment.CenterRight });
            rightSideContainer.AddElement(detailsContainer, new AlignmentConstraints() { AlignmentType = Alignment.Center });
        }

        protected void UpdateText()
        {
            // The text is cleared before it is appended, so calling this more than once does not
            // pile up old text.
            charNameText.ClearString();
            charNameText.Append(PlayerSaveData.Player.Stats.PlayerChosenName);

            // If the name is wider than the left container (431.25 at the default size), the text
            // switches to detailsFont and the element is resized to the new measurement; it does
            // not shrink any further after that.
            if (charNameText.MeasureString().X > leftSideContainer.Size.X)
            {
                charNameText.Font = detailsFont;

                charNameText.SetSize(charNameText.MeasureString());
            }

            charLevelText.ClearString();
            charLevelText.Append("Level: ");
            charLevelText.Append(PlayerSaveData.Player.Stats.CurrentLevel.ToString());

            charFloorText.ClearString();
            charFloorText.Append("Floor: ");
            // The floor number goes through SceneManager before it is shown, so the text may not
            // be the raw CurrentFloor value.
            charFloorText.Append(Core.Singleton<SceneManager>.Instance.ConvertFloorForDisplay(PlayerSaveData.CurrentFloor));

            // An endless-mode floor shows the label and turns the name gold with a black shadow.
            // Any other floor only hides the label; the name's tint is not changed there.
            if (Core.Singleton<SceneManager>.Instance.IsEndlessMode(PlayerSaveData.CurrentFloor))
            {
                endlessModeText.Visible = true;
                charNameText.Tint = Color.DarkGoldenrod;
                charNameText.TextDropShadowColor = Color.Black;
                charNameText.HasTextDropShadow = true;
            }
            else
            {
                endlessModeText.Visible = false;
            }

            // Layout runs after every text and visibility change so that placement uses the final
            // sizes.
            Layout();
        }

        /// <summary>
        /// Drawing comes only from the base entry and its child elements.
        /// </summary>
        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            base.Draw(gameTime, spriteBatch);
        }

        public void OnDeleted(PlayerIndex playerIndex)
        {
            // With no subscribers nothing happens; otherwise the given player index is passed on
            // to the handlers.
            if (Deleted != null)
            {
                Deleted(this, new PlayerIndexEventArgs(playerIndex));
            }
        }
    }
}
