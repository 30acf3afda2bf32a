/*
 * Popup that collects a character name from typed characters. LoadContent builds a bordered white
 * box with left-aligned black text, then registers a TextInputReceiver with InputWindowHook so
 * each typed character reaches HandleTextInput. Each character edits the name and redraws "Enter
 * name: " plus the name. Accepting unhooks the receiver, raises InputComplete with the name and
 * exits the popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using ZomLib;
using ZomLib.HUD;
using ZomLib.Screens;
using HUD;
using Core;
using ZomLib.Input;
using GameStateManagement;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using ZomDataTypes;

namespace GameStateManagement
{
    /// <summary>
    /// Raised with the name once the player accepts it.
    /// </summary>
    public delegate void InputComplete(string name);

    public class NameInputScreen : ZomMenuScreen
    {
        #region Fields

        /// <summary>
        /// message is the fixed prompt and name is the text typed so far; the two are joined only
        /// for display.
        /// </summary>
        protected string message;
        protected string name;

        protected HUD.HUDText text;
        protected HUD.HUDContainer textContainer;

        protected TextInputReceiver inputReceiver;
        #endregion

        /// <summary>
        /// Raised once on accept with the final name, which may be empty; it is skipped when no
        /// handler is attached.
        /// </summary>
        public event InputComplete InputComplete;

        #region Constructor

		public NameInputScreen()
		{
		    this.message = "Enter name: ";
            this.name = string.Empty;
			// As a popup, the screens beneath keep drawing, and Draw darkens them.
			IsPopup = true;
        }

        #endregion

        #region Init

        /// <summary>
        /// Resizes the box to fit the text each time it changes; text and textContainer must
        /// already exist, which is why LoadContent calls this only after building them.
        /// </summary>
        protected void SetData(string message)
        {
            // The text is fitted to 684 units of width in the 18-point HUD font before it is
            // measured.
            string fitString = TextUtil.FitStringToWidth(ScreenManager.Instance.HudManager.HudFont18, message, 684f);
            text.ClearString();
            text.Append(fitString);
            text.SetSize(text.MeasureString());
            // The box pads the text by 20 across and 50 down; for example, text measuring 400 by
            // 30 gives a 420 by 80 box, which Layout then centres again.
            textContainer.SetSize(text.GetSize() + new Vector2(20, 50));
            container.Layout();
        }

        public override void LoadContent()
        {
            base.LoadContent();

            ContentManager content = ScreenManager.Game.Content;

            textContainer = new HUD.HUDContainer(new Vector2(300, 100));
            textContainer.BackgroundColor = Color.White;
            textContainer.Tint = Color.Black;

            textContainer.HasBorder = true;
            textContainer.BorderThickness = 3;
            textContainer.HasDropShadow = true;
            textContainer.DropShadowColor = Color.Black;
            textContainer.DropShadowOffset = new Vector2(6);

            text = HUDUtil.CreateText(ScreenManager.Instance.HudManager.HudFont18, 1);
            text.TextAlignment = HUD.HUDText.TextAlignmentEnum.Left;
            text.Tint = Color.Black;
            text.TextDropShadowColor = Color.DarkGray;


            textContainer.AddElement(text, new AlignmentConstraints()
            {
                AlignmentType = Alignment.Center
            });

            AddElement(textContainer, new AlignmentConstraints()
            {
                AlignmentType = Alignment.Center
            
            });

            // Shows the prompt alone, since name starts out empty.
            SetData(message);

            // Accept is mapped to the B button and the Enter key, and both call OnAccept.
            List<Buttons> buttons = new List<Buttons>() { Buttons.B };
            List<Keys> keys = new List<Keys>() { Keys.Enter };
            MenuInput acceptInput = new MenuInput(buttons, keys, "Accept", OnAccept);
            
            EnableInput(null, acceptInput, null);
            inputPanel.Visible = false;

            container.Layout();
            ScreenManager.HudManager.ShowHUD = false;

            // Only one receiver can be set on the shared hook; this one takes over until
            // HandleTextInputComplete sets it back to null.
            inputReceiver = new TextInputReceiver();
            inputReceiver.CharReceived += HandleTextInput;
            InputWindowHook.Instance.InputReceiver = inputReceiver;
        }

        #endregion

        #region Public methods

        public void HandleTextInput(char character)
        {
                Console.WriteLine("Received character: " + character);

                // Backspace deletes the last character, and on an empty name it does nothing; for
                // example, "Bob" becomes "Bo".
                if (character == '\b')
                {
                    if (name.Length > 0) { name = name.Remove(name.Length - 1); }
                }
                else if ((name.Length < CreateNewCharacterScreen.MAX_NAME_LENGTH) &&
                         (!Regex.IsMatch(character.ToString(), CreateNewCharacterScreen.INVALID_CHARS_REGEX)))
                {
                    // Appended only while the name is shorter than
                    // CreateNewCharacterScreen.MAX_NAME_LENGTH and the character doesn't match its
                    // INVALID_CHARS_REGEX; other characters are dropped.
                    name += character;
                }
                // The display is redrawn after every character, including dropped ones, so the box
                // always matches the current name.
                SetData(message + name);
        }

        public void HandleTextInputComplete()
        {
            // The hook is cleared before listeners run, so characters typed later are no longer
            // sent to this screen.
            InputWindowHook.Instance.InputReceiver = null;
            if (InputComplete != null)
            {
                InputComplete(name);
            }
            Exit();
        }

        /// <summary>
        /// Undoes this screen's input and HUD changes before ExitScreen starts the transition out.
        /// </summary>
        protected void Exit()
        {
            DisableInput();
            inputPanel.Visible = false;
            ScreenManager.HudManager.ShowHUD = true;
            ExitScreen();
        }


        #endregion
        #region Handle input


        public void OnAccept(PlayerIndex index)
        {
            HandleTextInputComplete();
        }

        #endregion

        #region Draw

        public override void Draw(GameTime gameTime)
        {
            // Darken down any other screens that were drawn beneath the popup.
            float MAX_BLEND = 0.5f;
            // The darkening follows the transition: for example, at a TransitionAlpha of 0.5 the
            // blend is 0.25, and it reaches 0.5 once the popup is fully on screen.
            float blend = MathHelper.Lerp(0, MAX_BLEND, TransitionAlpha);
            ScreenManager.FadeBackBufferToBlack(blend, ScreenManager.SpriteBatch);

            base.Draw(gameTime);
        }

        #endregion
    }
}
