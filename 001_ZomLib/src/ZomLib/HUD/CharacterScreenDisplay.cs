/*
 * Builds the character screen: a bordered main panel holding a player info panel and a player
 * stats panel, each added with 10 units of vertical padding. The display starts disabled.
 * HandleStatsChanged always stores the latest stats but refreshes the panels only while the
 * display is enabled. Refresh passes the stored stats to both panels and then lays the screen out
 * again. Weapons go straight to the stats panel through SetWeapons.
 */
using GameStateManagement;
using HUD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Tweaker;
using ZomLib.Stats;
using ZomLib.Weapons;

namespace ZomLib.HUD
{
	public class CharacterScreenDisplay : HUDComponent
	{
		protected PlayerStats stats;

		protected HUDStackContainer mainPanel;

		protected PlayerInfoPanel infoPanel;

		protected PlayerStatsPanel statsPanel;

		public PlayerStatsPanel StatsPanel
		{
			get { return statsPanel; }
		}

		public CharacterScreenDisplay(HUDManager hudManager)
			: base(hudManager, new Vector2(560, 580), false)
		{
			// Starts hidden, and while it is disabled, stat changes are stored but not applied.
			Enabled = false;
		}

		public override void LoadContent(ContentManager content)
		{
			// The main panel takes the component's full 560 by 580 size.
			mainPanel = new HUDStackContainer(GetSize(), true);
			mainPanel.BackgroundColor = ColorUtil.BackgroundColor;
			mainPanel.HasBorder = true;
			mainPanel.BorderThickness = 2.0f;
			mainPanel.BorderColor = ColorUtil.BorderColor;
			mainPanel.HasDropShadow = true;
			mainPanel.DropShadowColor = ColorUtil.DropShadowColor;
			mainPanel.DropShadowOffset = new Vector2(5);

			BackgroundColor = Color.LightGray;

			infoPanel = new PlayerInfoPanel();
			infoPanel.BackgroundColor = ColorUtil.BackgroundColor;
			infoPanel.HasBorder = true;
			infoPanel.BorderColor = ColorUtil.BorderColor;
			infoPanel.BorderThickness = 2.0f;
			infoPanel.HasDropShadow = true;
			infoPanel.DropShadowColor = ColorUtil.DropShadowColor;
			infoPanel.DropShadowOffset = new Vector2(4);

			statsPanel = new PlayerStatsPanel();
			statsPanel.BackgroundColor = ColorUtil.BackgroundColor;
			statsPanel.HasBorder = true;
			statsPanel.BorderColor = ColorUtil.BorderColor;
			statsPanel.BorderThickness = 2.0f;
			statsPanel.HasDropShadow = true;
			statsPanel.DropShadowColor = ColorUtil.DropShadowColor;
			statsPanel.DropShadowOffset = new Vector2(4);

			AddElement(mainPanel, new AlignmentConstraints
			{
				AlignmentType = Alignment.Center,
			});

			mainPanel.AddElement(infoPanel, new AlignmentConstraints
			{
				AlignmentType = Alignment.Center,
				VerticalPad = 10,
			});

			mainPanel.AddElement(statsPanel, new AlignmentConstraints
			{
				AlignmentType = Alignment.Center,
				VerticalPad = 10,
			});
		}

		/// <summary>
		/// The stats are stored even when the display is disabled, so a later Refresh shows the
		/// newest values.
		/// </summary>
		public void HandleStatsChanged(PlayerStats stats)
		{
			this.stats = stats;

			if (Enabled == true)
			{
				Refresh();
			}
		}

		protected void UpdateStrings()
		{
			infoPanel.UpdateStrings(stats);

			statsPanel.UpdateStrings(stats);
		}

		/// <summary>
		/// Uses the stored stats, which stay null until HandleStatsChanged has run; Layout runs
		/// after the text updates so positions fit the new content.
		/// </summary>
		internal void Refresh()
		{
			UpdateStrings();

			Layout();
		}

		public void SetWeapons(Weapon primary, Weapon secondary, Weapon melee)
		{
			statsPanel.SetWeapons(primary, secondary, melee);
		}
	}
}
