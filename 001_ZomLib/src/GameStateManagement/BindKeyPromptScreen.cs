/*
 * A popup that asks the player to press a key for one InputAction and binds the first key that is
 * not Alt. LoadContent builds a bordered text box and sets up a cancel input on B or Escape. It
 * also hides the HUD and installs a KeybindInputReceiver on InputWindowHook, so key presses reach
 * HandleBinding. HandleBinding and OnCancel each raise their event and then call Exit, which turns
 * input off and shows the HUD again before the screen leaves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using ZomLib.Input;
using Microsoft.Xna.Framework.Input;
using ZomLib.HUD;
using HUD;
using ZomLib;
using ZomLib.Screens;

namespace GameStateManagement
{
    public class BindKeyPromptScreen : ZomMenuScreen
    {
        protected string message;
        protected HUDText text;
        protected HUDContainer textContainer;

        protected InputAction action;
        protected KeybindInputReceiver inputReceiver;

        public event EventHandler<PlayerIndexEventArgs> Accepted;
        public event EventHandler<PlayerIndexEventArgs> Cancelled;

        public BindKeyPromptScreen(InputAction action)
        {
            this.action = action;
            // The action name is placed in quotes inside the prompt that SetData shows.
            this.message = "Press a key for \"" + InputUtil.GetInputActionString(action) + "\"";

            this.IsPopup = true;
        }

        /// <summary>
        /// Needs text and textContainer, so it can run only after LoadContent has created them.
        /// </summary>
        protected void SetData(string message)
        {
            // Wrapped to 684 wide; the container is then sized to the text plus 20 wide and 50
            // high, so a 300 by 40 text gives a 320 by 90 box.
            string fittedMessage = TextUtil.FitStringToWidth(GameStateManagement.ScreenManager.Instance.HudManager.HudFont18, message, 684);
            text.ClearString();
            text.Append(fittedMessage);
            text.SetSize(text.MeasureString());
            textContainer.SetSize(text.GetSize() + new Vector2(20, 50));
        }

        public override void LoadContent()
        {
            base.LoadContent();
            ContentManager content = this.ScreenManager.Game.Content;




            textContainer = new HUDContainer(new Vector2(300, 100));
            textContainer.BackgroundColor = Color.White;
            textContainer.Tint = Color.Black;
            textContainer.HasBorder = true;
            textContainer.BorderThickness = 3f;
            textContainer.HasDropShadow = true;
            textContainer.DropShadowColor = Color.Black;
            textContainer.DropShadowOffset = new Vector2(6);

            text = ZomLib.HUD.HUDUtil.CreateText(GameStateManagement.ScreenManager.Instance.HudManager.HudFont18, 1);
            text.TextAlignment = HUDText.TextAlignmentEnum.Left;
            text.Tint = Color.Black;
            text.TextDropShadowColor = Color.DarkGray;

            // The text is centered in the box, and the box is centered on the screen.
            textContainer.AddElement(text, new AlignmentConstraints() { AlignmentType = Alignment.Center });

            this.AddElement(textContainer, new AlignmentConstraints() { AlignmentType = Alignment.Center });

            SetData(message);

            // These lists feed the cancel input, so B or Escape cancels the prompt through
            // OnCancel.
            List<Buttons> acceptButtons = new List<Buttons>();
            acceptButtons.Add(Buttons.B);

            List<Keys> acceptKeys = new List<Keys>();
            acceptKeys.Add(Keys.Escape);
            MenuInput cancelInput = new MenuInput(acceptButtons, acceptKeys, "Cancel", OnCancel);
            // Only the cancel input is given to EnableInput; the input panel is then hidden, and
            // the container is laid out again with the text in place.
            this.EnableInput(null, cancelInput, null);
            inputPanel.Visible = false;
            container.Layout();

            //hide hud until done
            ScreenManager.HudManager.ShowHUD = false;

            //grab input
            inputReceiver = new KeybindInputReceiver();
            inputReceiver.BindingReceived += HandleBinding;
            // From here on, key presses go to this receiver until HandleBinding or OnCancel clears it.
            InputWindowHook.Instance.InputReceiver = inputReceiver;
        }

        public void HandleBinding(Binding binding)
        {
            Console.WriteLine("Received binding for " + InputUtil.GetInputActionString(action) + ": " + binding.Key);
            // Alt keys are ignored, and the prompt stays open for another key.
            if (binding.Key == Keys.LeftAlt || binding.Key == Keys.RightAlt)
                return;

            InputManager.Instance.BindAction(action, binding);
            // The receiver is removed once the binding is stored, so later keys are no longer
            // captured.
            InputWindowHook.Instance.InputReceiver = null;

            // Accepted always reports PlayerIndex.One.
            if (Accepted != null)
                Accepted(this, new PlayerIndexEventArgs(PlayerIndex.One));

            Exit();
        }

        protected void Exit()
        {
            // Turns menu input off and restores the HUD hidden in LoadContent before leaving.
            DisableInput();
            inputPanel.Visible = false;
            ScreenManager.HudManager.ShowHUD = true;
            ExitScreen();
        }
        
        public void OnCancel(PlayerIndex index)
        {
            if (Cancelled != null)
                Cancelled(this, new PlayerIndexEventArgs(index));

            InputWindowHook.Instance.InputReceiver = null;

            Exit();
        }

        public override void Draw(GameTime gameTime)
        {
            
            // Darken down any other screens that were drawn beneath the popup.
            float maxFadeOpacity = 0.5f;

            // The fade grows with TransitionAlpha up to half black; at TransitionAlpha 0.5 the
            // screens below are darkened by 0.25.
            float fadeOpacity = MathHelper.Lerp(0.0f, maxFadeOpacity, TransitionAlpha);

            // The fade is drawn before base.Draw so the prompt appears on top of the darkened
            // screens.
            ScreenManager.FadeBackBufferToBlack(fadeOpacity, ScreenManager.SpriteBatch);
            base.Draw(gameTime);
        }
    }
}
