/*
 * Lets the player edit full-screen mode, resolution and, on HiDef hardware, smooth shadows as
 * pending values that reach the saved user settings only when Apply is chosen. LoadContent reads
 * the supported resolutions and the current settings into the current* fields, wires left/right
 * handlers on each setting entry, and builds the list. Each left/right handler flips or steps its
 * pending value and then calls UpdateChanges, which refreshes the labels, rebuilds the entry list
 * and marks settingsChanged. Apply copies the pending values into SaveManager, saves them and asks
 * RenderManager to apply them; Back just exits and drops any pending edits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ZomLib.Screens;
using GameStateManagement;
using HUD;
using ZomLib.HUD;

namespace ZomLib
{
	public class GraphicsMenuScreen : ZomMenuScreen
	{
		#region Fields

		protected HUDStackContainer entryContainer;
		protected ZomMenuEntry fullscreenEntry;
		protected ZomMenuEntry resolutionsEntry;
		protected ZomMenuEntry smoothShadowsEntry;
		protected ZomMenuEntry applyEntry;
		protected ZomMenuEntry backEntry;

		/// <summary>
		/// Any left/right edit sets this, even one that returns a value to where it started; Apply
		/// clears it.
		/// </summary>
		protected bool settingsChanged = false;
		protected Alignment alignmentType;

		protected List<Point> resolutions;
		protected Point currentResolution;
		/// <summary>
		/// Index into resolutions; currentResolution is read again from it on every edit.
		/// </summary>
		protected int currentResolutionIndex;
		protected bool currentUseFullScreen;
		protected bool currentUseSmoothShadows;

		protected static float VERT_PADDING = 22.0f;
		#endregion

		public GraphicsMenuScreen(Alignment alignmentType)
		{
			this.alignmentType = alignmentType;
		}

		public override void LoadContent()
		{
			base.LoadContent();
			resolutions = RenderManager.Instance.GetSupportedResolutionsList();
			currentResolution = RenderManager.Instance.GetCurrentResolution();

			// If the active resolution is not in the supported list, the index keeps its previous
			// value (0 on a new screen). The label then shows the active size until the first
			// edit, which steps from that index; for example, Next moves to entry 1.
			if (resolutions.IndexOf(currentResolution) >= 0)
			{
				currentResolutionIndex = resolutions.IndexOf(currentResolution);
			}

			currentUseFullScreen = SaveManager.Instance.UserSettings.FullScreen;
			currentUseSmoothShadows = SaveManager.Instance.UserSettings.UseSmoothShadows;

			List<Buttons> acceptButtons = new List<Buttons>(new Buttons[] { Buttons.A, Buttons.Start });
			List<Keys> acceptKeys = new List<Keys>();
			acceptKeys.Add(Keys.Space);
			acceptKeys.Add(Keys.Enter);
			MenuInput acceptInput = new MenuInput(acceptButtons, acceptKeys, "Select", EntrySelected);

			List<Buttons> cancelButtons = new List<Buttons>(new Buttons[] { Buttons.B, Buttons.Back });
			List<Keys> cancelKeys = new List<Keys>();
			cancelKeys.Add(Keys.Escape);
			// Accept goes to EntrySelected and cancel (B, Back, Escape) goes to BackSelected; the
			// middle input slot is left empty.
			EnableInput(acceptInput, null, new MenuInput(cancelButtons, cancelKeys, "Back", BackSelected));
			inputPanel.Visible = false;

			//Menu Entries
			fullscreenEntry = HUDUtil.CreateZomMenuEntry(ScreenManager.FontNormal, "< Fullscreen: Yes >", 0, this);
			fullscreenEntry.OnRight += new EventHandler<PlayerIndexEventArgs>(FullscreenToggle);
			fullscreenEntry.OnLeft += new EventHandler<PlayerIndexEventArgs>(FullscreenToggle);

			resolutionsEntry = HUDUtil.CreateZomMenuEntry(ScreenManager.FontNormal, "< Resolution: 1280 x 720 >", 1, this);
			resolutionsEntry.OnRight += new EventHandler<PlayerIndexEventArgs>(ResolutionNext);
			resolutionsEntry.OnLeft += new EventHandler<PlayerIndexEventArgs>(ResolutionPrevious);

			smoothShadowsEntry = HUDUtil.CreateZomMenuEntry(ScreenManager.FontNormal, "< Smooth Shadows: Yes >", 2, this);
			smoothShadowsEntry.OnRight += new EventHandler<PlayerIndexEventArgs>(SmoothShadowsToggle);
			smoothShadowsEntry.OnLeft += new EventHandler<PlayerIndexEventArgs>(SmoothShadowsToggle);

			applyEntry = HUDUtil.CreateZomMenuEntry(ScreenManager.FontNormal, "Apply Changes", 10, this);
			applyEntry.Selected += new EventHandler<PlayerIndexEventArgs>(ApplyMenuEntrySelected);

			backEntry = HUDUtil.CreateZomMenuEntry(ScreenManager.FontNormal, "Back", 11, this);
			backEntry.Selected += new EventHandler<PlayerIndexEventArgs>(BackMenuEntrySelected);

			// Replaces the placeholder labels above with the real values before the entries go
			// into the stack.
			UpdateMenuText();

			entryContainer = new HUDStackContainer(new Vector2(800, 300), true);
			AddElement(entryContainer, new AlignmentConstraints() { AlignmentType = alignmentType, VerticalMargin = ScreenManager.USE_XBOX_SAFE_AREA ? 0.0f : 0.10f });
			RebuildMenu();
			container.Layout();
		}

		/// <summary>
		/// Rebuilds both the selectable list and the visual stack from scratch, so they hold the
		/// same entries in the same order. The smooth-shadows entry appears in neither unless
		/// RenderManager reports HiDef.
		/// </summary>
		protected void RebuildMenu()
		{
			Input.ControlsModeEnum controlsMode = SaveManager.Instance.UserSettings.ControlsMode;
			bool isHiDef = RenderManager.Instance.IsHiDef;

			zomMenuEntries.Clear();
			zomMenuEntries.Add(fullscreenEntry);
			zomMenuEntries.Add(resolutionsEntry);
			if (isHiDef)
			{
				zomMenuEntries.Add(smoothShadowsEntry);
			}
			zomMenuEntries.Add(applyEntry);
			zomMenuEntries.Add(backEntry);

			entryContainer.ClearElements();
			AddEntry(fullscreenEntry, VERT_PADDING);
			AddEntry(resolutionsEntry, VERT_PADDING);
			if (isHiDef)
			{
				AddEntry(smoothShadowsEntry, VERT_PADDING);
			}
			// Apply gets twice the usual padding.
			AddEntry(applyEntry, VERT_PADDING * 2);
			AddEntry(backEntry, VERT_PADDING);
			SortEntries();
			entryContainer.StretchToFitContents();
			container.Layout();
		}

		protected void UpdateMenuText()
		{
			fullscreenEntry.Label.ClearString();
			fullscreenEntry.Label.Append("< Fullscreen: " + (currentUseFullScreen ? "Yes" : "No") + " >");

			resolutionsEntry.Label.ClearString();
			resolutionsEntry.Label.Append("< Resolution: " + currentResolution.X + " x " + currentResolution.Y + " >");

			smoothShadowsEntry.Label.ClearString();
			smoothShadowsEntry.Label.Append("< Smooth Shadows: " + (currentUseSmoothShadows ? "Yes" : "No") + " >");
		}

		protected void FullscreenToggle(object sender, PlayerIndexEventArgs e)
		{
			currentUseFullScreen = !currentUseFullScreen;
			UpdateChanges();
		}

		protected void ResolutionNext(object sender, PlayerIndexEventArgs e)
		{
			// Wraps forward: with three resolutions, index 2 goes to 0. This assumes the list is
			// not empty.
			currentResolutionIndex = (currentResolutionIndex + 1) % resolutions.Count;
			UpdateChanges();
		}

		protected void ResolutionPrevious(object sender, PlayerIndexEventArgs e)
		{
			// Wraps backward: index 0 goes to Count - 1.
			currentResolutionIndex -= 1;
			if (currentResolutionIndex < 0)
			{
				currentResolutionIndex = resolutions.Count - 1;
			}
			UpdateChanges();
		}

		protected void SmoothShadowsToggle(object sender, PlayerIndexEventArgs e)
		{
			currentUseSmoothShadows = !currentUseSmoothShadows;
			UpdateChanges();
		}

		protected void ApplyMenuEntrySelected(object sender, PlayerIndexEventArgs e)
		{
			// Nothing is written or saved unless an edit was made since the last Apply, but
			// ApplyNewSettings runs in both cases.
			if (settingsChanged)
			{
				settingsChanged = false;
				SaveManager.Instance.UserSettings.Resolution = currentResolution;
				SaveManager.Instance.UserSettings.FullScreen = currentUseFullScreen;
				SaveManager.Instance.UserSettings.UseSmoothShadows = currentUseSmoothShadows;
				SaveManager.Instance.SaveSettings();
			}
			RenderManager.Instance.ApplyNewSettings();
		}

		protected void BackMenuEntrySelected(object sender, PlayerIndexEventArgs e)
		{
			BackSelected(e.PlayerIndex);
		}

		protected void AddEntry(ZomMenuEntry entry, float verticalPad)
		{
			entryContainer.AddElement(entry, new AlignmentConstraints() { AlignmentType = Alignment.Center, VerticalPad = verticalPad, AllowOutsideSafeArea = true });
		}

		protected void BackEntrySelected(object sender, PlayerIndexEventArgs e)
		{
			BackSelected(e.PlayerIndex);
		}

		protected void BackSelected(PlayerIndex playerIndex)
		{
			this.ExitScreen();
		}

		private void UpdateChanges()
		{
			// currentResolution follows the index here, so toggling fullscreen or shadows also
			// copies the indexed resolution into currentResolution. The labels read these fields,
			// so they must update before RebuildMenu lays the stack out again.
			currentResolution = resolutions[currentResolutionIndex];
			UpdateMenuText();
			RebuildMenu();
			settingsChanged = true;
		}
	}
}
