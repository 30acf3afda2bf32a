/*
 * Shows a picture of the controller controls with a single Back entry beneath it, and closes the
 * screen on any accept or cancel press. LoadContent builds the centred, bordered icon and a
 * bottom-centred stack that holds the Back entry, then lays out the container. The Back entry's
 * Selected event and the screen-level input both lead to BackSelected, which exits the screen.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using ZomLib.Screens;
using GameStateManagement;
using HUD;
using ZomLib.HUD;

namespace ZomLib
{
	public class ViewXboxControlsMenuScreen : ZomMenuScreen
	{
		protected Texture2D controlsTexture;
		protected HUDIcon controlsIcon;
		protected HUDStackContainer entryContainer;
		protected ZomMenuEntry backEntry;

		protected static float VERT_PADDING = 22.0f;

		public ViewXboxControlsMenuScreen()
		{
		}

		public override void LoadContent()
		{
			base.LoadContent();

			//Menu Entries
			backEntry = HUDUtil.CreateZomMenuEntry(ScreenManager.FontNormal, "Back", 11, this);
			backEntry.Selected += new EventHandler<PlayerIndexEventArgs>(BackMenuEntrySelected);
			zomMenuEntries.Add(backEntry);

			controlsIcon = new HUDIcon(new Vector2(800, 520));
			controlsIcon.Texture = ScreenManager.ScreenSpriteSheet.Texture;
			controlsIcon.SourceRectangle = ScreenManager.ScreenSpriteSheet.SourceRectangle("controls_image");
			controlsIcon.BorderColor = Color.Black;
			controlsIcon.HasBorder = true;
			controlsIcon.BorderThickness = 3;
			controlsIcon.HasDropShadow = true;
			controlsIcon.DropShadowColor = Color.Black;
			controlsIcon.DropShadowOffset = new Vector2(10, 10);

			// Every listed button and key, including B, Back and Escape, is bound to BackSelected,
			// so confirming and cancelling both leave the screen.
			List<Buttons> acceptButtons = new List<Buttons>(new Buttons[] { Buttons.A, Buttons.B, Buttons.Back });
			List<Keys> acceptKeys = new List<Keys>();
			acceptKeys.Add(Keys.Space);
			acceptKeys.Add(Keys.Enter);
			acceptKeys.Add(Keys.Escape);

			EnableInput(new MenuInput(acceptButtons, acceptKeys, "Select", BackSelected), null, null);
			// The hint panel is hidden, which leaves only the picture and the Back entry on
			// screen.
			inputPanel.Visible = false;

			AddElement(controlsIcon, new AlignmentConstraints() { AlignmentType = Alignment.Center });
			entryContainer = new HUDStackContainer(new Vector2(800, 300), true);
			// The bottom margin is 0 when the Xbox safe area is in use and 0.10 otherwise.
			AddElement(entryContainer, new AlignmentConstraints() { AlignmentType = Alignment.BottomCenter, VerticalMargin = ScreenManager.USE_XBOX_SAFE_AREA ? 0.0f : 0.10f });

			// The entry has to be added before StretchToFitContents sizes the stack to it. Layout
			// runs last so that positions account for both elements.
			AddEntry(backEntry);
			entryContainer.StretchToFitContents();

			container.Layout();
		}

		protected void AddEntry(ZomMenuEntry entry)
		{
			entryContainer.AddElement(entry, new AlignmentConstraints() { AlignmentType = Alignment.Center, VerticalPad = VERT_PADDING, AllowOutsideSafeArea = true });
		}

		protected void BackMenuEntrySelected(object sender, PlayerIndexEventArgs e)
		{
			BackSelected(e.PlayerIndex);
		}

		protected void BackEntrySelected(object sender, PlayerIndexEventArgs e)
		{
			BackSelected(e.PlayerIndex);
		}

		/// <summary>
		/// Every exit path ends here, and the method does not look at which player pressed.
		/// </summary>
		protected void BackSelected(PlayerIndex playerIndex)
		{
			this.ExitScreen();
		}
	}
}
