/*
 * Title screen with a single centred "Press Start" entry. Start or A on a gamepad, or Space or
 * Enter on the keyboard, calls PressStartSelected, which makes that player the controlling player,
 * asks the save manager for storage and exits the screen. The input prompt panel is hidden. While
 * no other screen covers it, Update turns on the background screen's doctor and title logo.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ZomLib;
using ZomLib.Screens;
using ZomLib.HUD;
using HUD;

namespace GameStateManagement
{
	public class PressStartScreen : ZomMenuScreen
	{
		protected ZomMenuEntry pressStartEntry;

		public PressStartScreen()
		{ }

		public override void LoadContent()
		{
			base.LoadContent();

			pressStartEntry = HUDUtil.CreateZomMenuEntry(ScreenManager.Instance.FontNormal, "Press Start", 0, this);

			zomMenuEntries.Add(pressStartEntry);

			// VerticalMargin 0.3 moves the centred entry away from the exact centre.
			AddElement(pressStartEntry, new AlignmentConstraints
			{
				AlignmentType = Alignment.Center,
				VerticalMargin = 0.3f,
			});

			List<Buttons> buttons = new List<Buttons>
			{
				Buttons.Start,
				Buttons.A
			};
			List<Keys> keys = new List<Keys>
			{
				Keys.Space,
				Keys.Enter
			};

			// Only the accept action is bound: the two nulls leave the other input slots empty.
			EnableInput(new MenuInput(buttons, keys, "Press Start", PressStartSelected), null, null);
			inputPanel.Visible = false;

			// Layout runs after the entry is added so it gets its position.
			container.Layout();
		}

		private void PressStartSelected(PlayerIndex playerIndex)
		{
			// The player index that pressed the button becomes the controlling player before the
			// storage prompt and the exit.
			ScreenManager.SetControllingPlayer(playerIndex);
			Core.Singleton<SaveManager>.Instance.PromptForStorage();
			ExitScreen(false);
		}

		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			PressStartSelected(PlayerIndex.One);

			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

			if (coveredByOtherScreen == false)
			{
				BackgroundScreen.DoctorVisible = true;
				BackgroundScreen.TitleLogoVisible = true;
			}
		}
	}
}
