/*
 * Runs a popup character screen over the game that lets the player spend unspent stat points on
 * one of four stats and flip through their carried weapons. LoadContent switches the HUD into
 * character-screen mode and HandleInput switches it back on exit, so those two must stay in step.
 * Keyboard, gamepad and mouse all drive one shared selection index (0 Dexterity, 1 Strength, 2
 * Vitality, 3 Defense). UpdateSelectedStat repaints the highlight from that index and AddStatPoint
 * spends a point on it. RefreshDisplays pushes the player's three weapon slots, and the one being
 * browsed, into the HUD panels.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GameStateManagement;
using ZomLib.HUD;
using Core;
using ZomLib.Weapons;
using ZomLib.Stats;
using ZomLib.Input;

namespace ZomLib.Screens
{
	class CharacterScreen : GameScreen
	{
		#region Fields
		/// <summary>
		/// Weapon shown as the browsed one in the right-hand weapon panel; it starts as the
		/// player's equipped weapon and changes only through the cycle input.
		/// </summary>
		protected Weapon currentWeapon;
		/// <summary>
		/// Index 0 to 3 into the order Dexterity, Strength, Vitality, Defense; every change must be
		/// followed by UpdateSelectedStat so the panels are repainted.
		/// </summary>
		protected int selectedStat;
		#endregion

		public CharacterScreen()
		{
			IsPopup = true;
			TransitionOnTime = TimeSpan.FromSeconds(0.2);
			TransitionOffTime = TimeSpan.FromSeconds(0.2);
		}

		public override void LoadContent()
		{
			ZomHUDManager hudManager = ScreenManager.Instance.HudManager;

			currentWeapon = SceneManager.Instance.CurrentScene.Player.CurrentWeapon;

			// Show the weapon and character panels and hide the player and XP panels; the exit
			// branch in HandleInput reverses exactly these four flags.
			hudManager.RightWeaponDisplay.Enabled = true;
			hudManager.CharacterScreenDisplay.Enabled = true;

			hudManager.PlayerDisplay.Enabled = false;
			hudManager.XPDisplay.Enabled = false;

			// Paint the highlight before the first frame so one stat (Dexterity, index 0 by
			// default) is already selected.
			UpdateSelectedStat();
			RefreshDisplays();
			if (InputManager.Instance.IsUsingMouse())
			{
				ScreenManager.SetMouseVisibility(true);
			}

			base.LoadContent();
		}

		public override void HandleInput(InputState input)
		{
			PlayerIndex player;

			// Cancel or the stat-menu toggle closes the screen, restoring the HUD flags set in
			// LoadContent and hiding the cursor again.
			if (input.IsMenuCancel(ControllingPlayer, out player) || input.IsStatMenu(ControllingPlayer))
			{
				ScreenManager.Instance.HudManager.CharacterScreenDisplay.Enabled = false;
				ScreenManager.Instance.HudManager.RightWeaponDisplay.Enabled = false;
				ScreenManager.Instance.HudManager.PlayerDisplay.Enabled = true;
				ScreenManager.Instance.HudManager.XPDisplay.Enabled = true;
				ScreenManager.SetMouseVisibility(false);
				ExitScreen();
			}
			else if (input.IsButtonPress(Buttons.Y, ControllingPlayer, true, out player) || input.IsKeyPress(InputManager.Instance.GetBinding(InputAction.CycleWeapon).Key, ControllingPlayer, true, out player))
			{
				// Cycles Primary to Secondary to Melee and back, skipping empty slots through the
				// ?? chains and falling back to the current slot when the others are empty; e.g.
				// with no secondary, Primary goes to Melee, and with only a primary it stays
				// Primary.
				if (currentWeapon != null)
				{
					if (currentWeapon.WeaponType == ZomDataTypes.CarryTypeEnum.Primary)
					{
						currentWeapon = SceneManager.Instance.CurrentScene.Player.SecondaryWeapon ?? SceneManager.Instance.CurrentScene.Player.MeleeWeapon ?? SceneManager.Instance.CurrentScene.Player.PrimaryWeapon;
					}
					else if (currentWeapon.WeaponType == ZomDataTypes.CarryTypeEnum.Secondary)
					{
						currentWeapon = SceneManager.Instance.CurrentScene.Player.MeleeWeapon ?? SceneManager.Instance.CurrentScene.Player.PrimaryWeapon ?? SceneManager.Instance.CurrentScene.Player.SecondaryWeapon;
					}
					else
					{
						currentWeapon = SceneManager.Instance.CurrentScene.Player.PrimaryWeapon ?? SceneManager.Instance.CurrentScene.Player.SecondaryWeapon ?? SceneManager.Instance.CurrentScene.Player.MeleeWeapon;
					}
				}
				else
				{
					// With nothing browsed yet, start from the first filled slot in the same
					// order.
					currentWeapon = SceneManager.Instance.CurrentScene.Player.PrimaryWeapon ?? SceneManager.Instance.CurrentScene.Player.SecondaryWeapon ?? SceneManager.Instance.CurrentScene.Player.MeleeWeapon;
				}

				RefreshDisplays();
			}
			else if (input.IsMenuDown(ControllingPlayer))
			{
				// Down wraps 3 back to 0, and up wraps 0 round to 3.
				selectedStat = (selectedStat + 1) % 4;
				UpdateSelectedStat();
			}
			else if (input.IsMenuUp(ControllingPlayer))
			{
				selectedStat--;
				if (selectedStat < 0) selectedStat = 3;
				UpdateSelectedStat();
			}

			if (InputManager.Instance.IsUsingMouse())
			{
				bool wasOverButton = false;

				Rectangle viewport = RenderManager.Instance.BackBufferRTRectangle;
				// Convert the window mouse position into back-buffer coordinates by removing the
				// viewport offset and then undoing the scale; e.g. mouse X 480 with viewport X 80
				// and scale 2 gives 200, which matches the panel bounds.
				Vector2 screenSize = new Vector2(input.CurrentMouseState.X - viewport.X, input.CurrentMouseState.Y - viewport.Y) / RenderManager.Instance.ScaleVector;
				PlayerStatsPanel statsPanel = ScreenManager.Instance.HudManager.CharacterScreenDisplay.StatsPanel;

				// Hovering a stat panel selects it, so the mouse overrides any keyboard or gamepad
				// selection made earlier in the same frame.
				if (statsPanel.DexStatPanel.Bounds.Contains((int)screenSize.X, (int)screenSize.Y))
				{
					selectedStat = 0;
					wasOverButton = true;
					UpdateSelectedStat();
				}
				else if (statsPanel.StrStatPanel.Bounds.Contains((int)screenSize.X, (int)screenSize.Y))
				{
					selectedStat = 1;
					wasOverButton = true;
					UpdateSelectedStat();
				}
				else if (statsPanel.VitStatPanel.Bounds.Contains((int)screenSize.X, (int)screenSize.Y))
				{
					selectedStat = 2;
					wasOverButton = true;
					UpdateSelectedStat();
				}
				else if (statsPanel.DefStatPanel.Bounds.Contains((int)screenSize.X, (int)screenSize.Y))
				{
					selectedStat = 3;
					wasOverButton = true;
					UpdateSelectedStat();
				}

				// A click spends a point only when the cursor is over one of the four panels.
				if (input.IsNewLeftMouseClick())
				{
					if (wasOverButton)
					{
						AddStatPoint();
					}
				}
			}

			// The A button spends on the current selection whether or not the mouse is in use.
			if (input.IsMenuSelectWithA(ControllingPlayer, out player))
			{
				AddStatPoint();
			}
		}

		private void RefreshDisplays()
		{
			Weapon primaryWep = SceneManager.Instance.CurrentScene.Player.PrimaryWeapon;
			Weapon secondaryWep = SceneManager.Instance.CurrentScene.Player.SecondaryWeapon;
			Weapon meleeWep = SceneManager.Instance.CurrentScene.Player.MeleeWeapon;

			ScreenManager.Instance.HudManager.LeftWeaponDisplay.Enabled = false;
			ScreenManager.Instance.HudManager.RightWeaponDisplay.SetMode(WeaponStatsPanel.DisplayModeEnum.CharacterScreen);
			ScreenManager.Instance.HudManager.RightWeaponDisplay.SetWeapons(primaryWep, secondaryWep, meleeWep, currentWeapon);
			// Passing null clears any weapon comparison, so the panel shows the browsed weapon
			// alone.
			ScreenManager.Instance.HudManager.RightWeaponDisplay.CompareTo(null);
			ScreenManager.Instance.HudManager.RightWeaponDisplay.Refresh();

			ScreenManager.Instance.HudManager.CharacterScreenDisplay.SetWeapons(primaryWep, secondaryWep, meleeWep);
			ScreenManager.Instance.HudManager.CharacterScreenDisplay.Refresh();
		}

		private void UpdateSelectedStat()
		{
			PlayerStatsPanel statsPanel = ScreenManager.Instance.HudManager.CharacterScreenDisplay.StatsPanel;

			// Hide all four spend buttons first so that at most one is ever visible.
			statsPanel.DexStatPanel.SelectButton.Visible = false;
			statsPanel.StrStatPanel.SelectButton.Visible = false;
			statsPanel.VitStatPanel.SelectButton.Visible = false;
			statsPanel.DefStatPanel.SelectButton.Visible = false;

			// The spend button shows only while points remain, so after the last point is spent
			// the repaint in AddStatPoint hides it.
			bool unspentPoints = SceneManager.Instance.CurrentScene.Player.Stats.UnspentPoints > 0;
			switch (selectedStat)
			{
				case 0:
					statsPanel.DexStatPanel.SelectButton.Visible = unspentPoints;
					statsPanel.DexStatPanel.BackgroundColor = ColorUtil.SelectedFieldColor;
					statsPanel.StrStatPanel.BackgroundColor = ColorUtil.BackgroundColor;
					statsPanel.VitStatPanel.BackgroundColor = ColorUtil.BackgroundColor;
					statsPanel.DefStatPanel.BackgroundColor = ColorUtil.BackgroundColor;
					break;
				case 1:
					statsPanel.StrStatPanel.SelectButton.Visible = unspentPoints;
					statsPanel.DexStatPanel.BackgroundColor = ColorUtil.BackgroundColor;
					statsPanel.StrStatPanel.BackgroundColor = ColorUtil.SelectedFieldColor;
					statsPanel.VitStatPanel.BackgroundColor = ColorUtil.BackgroundColor;
					statsPanel.DefStatPanel.BackgroundColor = ColorUtil.BackgroundColor;
					break;
				case 2:
					statsPanel.VitStatPanel.SelectButton.Visible = unspentPoints;
					statsPanel.DexStatPanel.BackgroundColor = ColorUtil.BackgroundColor;
					statsPanel.StrStatPanel.BackgroundColor = ColorUtil.BackgroundColor;
					statsPanel.VitStatPanel.BackgroundColor = ColorUtil.SelectedFieldColor;
					statsPanel.DefStatPanel.BackgroundColor = ColorUtil.BackgroundColor;
					break;
				case 3:
					statsPanel.DefStatPanel.SelectButton.Visible = unspentPoints;
					statsPanel.DexStatPanel.BackgroundColor = ColorUtil.BackgroundColor;
					statsPanel.StrStatPanel.BackgroundColor = ColorUtil.BackgroundColor;
					statsPanel.VitStatPanel.BackgroundColor = ColorUtil.BackgroundColor;
					statsPanel.DefStatPanel.BackgroundColor = ColorUtil.SelectedFieldColor;
					break;
			}
		}

		private void AddStatPoint()
		{
			switch (selectedStat)
			{
				case 0:
					SceneManager.Instance.CurrentScene.Player.Stats.AddPoint(StatType.Dexterity);
					break;
				case 1:
					SceneManager.Instance.CurrentScene.Player.Stats.AddPoint(StatType.Strength);
					break;
				case 2:
					SceneManager.Instance.CurrentScene.Player.Stats.AddPoint(StatType.Vitality);
					break;
				case 3:
					SceneManager.Instance.CurrentScene.Player.Stats.AddPoint(StatType.Defense);
					break;
			}

			// Repaint the selection so the spend button reflects the new point count, then rebuild
			// the weapon and character panels.
			UpdateSelectedStat();
			RefreshDisplays();
		}
	}
}
