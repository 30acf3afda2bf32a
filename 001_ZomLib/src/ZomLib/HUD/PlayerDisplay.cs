/*
 * Draws the player's health bar and, when SHOW_AMMO is set, a primary-ammo bar below it, each as
 * an icon box beside a bordered bar box, stacked vertically. LoadContent builds the element tree
 * once, and HandleStatsChanged must run before Update, because Update reads the health bar's
 * percentage and UpdateStrings reads the stored stats. HandleStatsChanged fills and resizes the
 * bars from the latest stats, then lays everything out again. Every frame, Update compares the
 * health fraction with LOW_HEALTH_PERCENTAGE and starts or stops a colour pulse on the health
 * bar's background. Nothing is drawn while the HUD manager's weapon comparison is active.
 */
using System;
using System.Linq;
using GameStateManagement;
using HUD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Tweaker;
using ZomLib.Stats;

namespace ZomLib.HUD
{
	public class PlayerDisplay : HUDComponent
	{
		[TweakBool] protected static bool DRAW = true;

		/// <summary>
		/// Health fraction below which the warning pulse runs, for example 30 of 100 health gives
		/// 0.3, which is below 0.35; it also sets the pulse duration in SetLowHealthWarning.
		/// </summary>
		protected static float LOW_HEALTH_PERCENTAGE = 0.35f;

		protected static int PADDING_BETWEEN_BARS = 8;
		protected static int PADDING_BETWEEN_ICON_AND_BAR = 10;
		protected static int HP_BAR_THICKNESS = 10;
		protected static float BORDER_THICKNESS = 2;
		protected static float THIN_BORDER_THICKNESS = 1;
		protected static Vector2 DROP_SHADOW_OFFSET = new Vector2(4);
		protected static Vector2 CONTAINER_PADDING = new Vector2(4);
		protected static Vector2 ICON_SIZE = new Vector2(24);

		/// <summary>
		/// The three flags decide which elements LoadContent attaches and which bars
		/// HandleStatsChanged updates.
		/// </summary>
		protected static bool SHOW_AMMO = true;
		protected static bool SHOW_HP_NUMBER = false;
		protected static bool SHOW_AMMO_NUMBER = false;

		protected PlayerStats stats;

		protected HUDStackContainer healthContainer;
		protected HUDContainer healthIconContainer;
		protected HUDContainer healthBarContainer;

		protected HUDStackContainer ammoContainer;
		protected HUDContainer ammoIconContainer;
		protected HUDContainer ammoBarContainer;

		protected HUDFilledBar healthBar;
		protected HUDFilledBar ammoBar;

		protected HUDIcon healthIcon;
		protected HUDIcon ammoIcon;

		protected HUDText healthText;
		protected HUDText ammoText;

		protected Core.Interpolator lowHealthInterpolator;

		protected Color lowHealthTargetColor = Color.Red;
		protected Color lowHealthStartColor = Color.DarkRed;

		/// <summary>
		/// The height comes from a static method because it is needed in the base constructor call,
		/// before any instance fields exist.
		/// </summary>
		public PlayerDisplay(HUDManager hudManager)
			: base(hudManager, new Vector2(900, CalculateTotalHeight()), false)
		{
			// The vertical stack puts the health row above the ammo row in the order AddElement is
			// called in LoadContent.
			layoutManager = new StackLayoutManager(new Rectangle(0, 0, (int)size.X, (int)size.Y))
			{
				StackVertically = true
			};
		}

		/// <summary>
		/// Height of two rows plus the gap between them: each row is max(24, 10) + 4 * 2 = 32, so
		/// two rows give 64, and the gap makes 72.
		/// </summary>
		protected static float CalculateTotalHeight()
		{
			float height = (Math.Max(ICON_SIZE.Y, HP_BAR_THICKNESS) + CONTAINER_PADDING.Y * 2) * 2;

			height += PADDING_BETWEEN_BARS;

			return height;
		}

		public override void LoadContent(ContentManager content)
		{
			// The starting row width is 24 + 8 + 10 + 300 + 8 = 350, and HandleStatsChanged
			// replaces it once stats arrive.
			healthContainer = new HUDStackContainer(new Vector2(ICON_SIZE.X + CONTAINER_PADDING.X * 2 + PADDING_BETWEEN_ICON_AND_BAR + 300 + CONTAINER_PADDING.X * 2,
				Math.Max(ICON_SIZE.Y, HP_BAR_THICKNESS) + CONTAINER_PADDING.Y * 2), false);

			healthBarContainer = new HUDContainer(new Vector2(300, HP_BAR_THICKNESS) + CONTAINER_PADDING * 2)
			{
				BackgroundColor = Color.White,
				HasBorder = true,
				BorderThickness = BORDER_THICKNESS,
				BorderColor = Color.Black,
				HasDropShadow = true,
				DropShadowColor = Color.Black,
				DropShadowOffset = DROP_SHADOW_OFFSET
			};

			healthBar = new HUDFilledBar(new Vector2(300, HP_BAR_THICKNESS))
			{
				BackgroundColor = Color.DarkRed,
				ForegroundColor = Color.DarkGreen,
				HasBorder = true,
				BorderThickness = THIN_BORDER_THICKNESS,
				BorderColor = Color.Black
			};

			healthIconContainer = new HUDContainer(ICON_SIZE + CONTAINER_PADDING * 2)
			{
				BackgroundColor = Color.White,
				HasBorder = true,
				BorderThickness = BORDER_THICKNESS,
				BorderColor = Color.Black,
				HasDropShadow = true,
				DropShadowColor = Color.Black,
				DropShadowOffset = DROP_SHADOW_OFFSET
			};

			// Both icons take their textures from the HUD manager's shared sprite sheet, looking
			// up the source rectangle by name.
			healthIcon = new HUDIcon(ICON_SIZE);
			healthIcon.Texture = ScreenManager.Instance.HudManager.SpriteSheet.Texture;
			healthIcon.SourceRectangle = ScreenManager.Instance.HudManager.SpriteSheet.SourceRectangle("health_icon");

			// The text is always built and updated, but it is shown only if SHOW_HP_NUMBER
			// attaches it to the bar.
			healthText = new HUDText(ScreenManager.Instance.HudManager.HudFont14, 13)
			{
				TextAlignment = HUDText.TextAlignmentEnum.Center,
				Tint = Color.White,
				HasTextDropShadow = true,
				TextDropShadowColor = Color.Black
			};

			ammoContainer = new HUDStackContainer(new Vector2(ICON_SIZE.X + CONTAINER_PADDING.X * 2 + PADDING_BETWEEN_ICON_AND_BAR + 300 + CONTAINER_PADDING.X * 2,
				Math.Max(ICON_SIZE.Y, HP_BAR_THICKNESS) + CONTAINER_PADDING.Y * 2), false);

			ammoBarContainer = new HUDContainer(new Vector2(300, HP_BAR_THICKNESS) + CONTAINER_PADDING * 2)
			{
				BackgroundColor = Color.White,
				HasBorder = true,
				BorderThickness = BORDER_THICKNESS,
				BorderColor = Color.Black,
				HasDropShadow = true,
				DropShadowColor = Color.Black,
				DropShadowOffset = DROP_SHADOW_OFFSET
			};

			ammoBar = new HUDFilledBar(new Vector2(300, HP_BAR_THICKNESS))
			{
				BackgroundColor = Color.DarkRed,
				ForegroundColor = Color.Blue,
				HasBorder = true,
				BorderThickness = THIN_BORDER_THICKNESS,
				BorderColor = Color.Black
			};

			ammoIconContainer = new HUDContainer(ICON_SIZE + CONTAINER_PADDING * 2)
			{
				BackgroundColor = Color.White,
				HasBorder = true,
				BorderThickness = BORDER_THICKNESS,
				BorderColor = Color.Black,
				HasDropShadow = true,
				DropShadowColor = Color.Black,
				DropShadowOffset = DROP_SHADOW_OFFSET
			};

			ammoIcon = new HUDIcon(ICON_SIZE);
			ammoIcon.Texture = ScreenManager.Instance.HudManager.SpriteSheet.Texture;
			ammoIcon.SourceRectangle = ScreenManager.Instance.HudManager.SpriteSheet.SourceRectangle("ammo_icon");

			ammoText = new HUDText(ScreenManager.Instance.HudManager.HudFont14, 17)
			{
				TextAlignment = HUDText.TextAlignmentEnum.Center,
				Tint = Color.White,
				HasTextDropShadow = true,
				TextDropShadowColor = Color.Black
			};

			// Elements nest as row container, then icon box and bar box, then the icon and the
			// bar, so later resizing has to go from the inside out.
			AddElement(healthContainer, new AlignmentConstraints { AlignmentType = Alignment.CenterLeft });
			healthContainer.AddElement(healthIconContainer, new AlignmentConstraints { AlignmentType = Alignment.Center });
			healthContainer.AddElement(healthBarContainer, new AlignmentConstraints { AlignmentType = Alignment.Center, HorizontalPad = PADDING_BETWEEN_ICON_AND_BAR });

			healthIconContainer.AddElement(healthIcon, new AlignmentConstraints { AlignmentType = Alignment.Center });
			healthBarContainer.AddElement(healthBar, new AlignmentConstraints { AlignmentType = Alignment.Center });

			if (SHOW_HP_NUMBER == true)
			{
				healthBar.AddElement(healthText, new AlignmentConstraints { AlignmentType = Alignment.Center });
			}

			if (SHOW_AMMO == true)
			{
				// VerticalPad puts PADDING_BETWEEN_BARS between the rows, matching the gap that
				// CalculateTotalHeight counts.
				AddElement(ammoContainer, new AlignmentConstraints { AlignmentType = Alignment.CenterLeft, VerticalPad = PADDING_BETWEEN_BARS });
				ammoContainer.AddElement(ammoIconContainer, new AlignmentConstraints { AlignmentType = Alignment.Center });
				ammoContainer.AddElement(ammoBarContainer, new AlignmentConstraints { AlignmentType = Alignment.Center, HorizontalPad = PADDING_BETWEEN_ICON_AND_BAR });

				ammoBarContainer.AddElement(ammoBar, new AlignmentConstraints { AlignmentType = Alignment.Center });
				ammoIconContainer.AddElement(ammoIcon, new AlignmentConstraints { AlignmentType = Alignment.Center });

				if (SHOW_AMMO_NUMBER == true)
				{
					ammoBar.AddElement(ammoText, new AlignmentConstraints { AlignmentType = Alignment.Center });
				}
			}
		}

		/// <summary>
		/// Keeps the stats for UpdateStrings, sets each bar's fill fraction, and sizes each bar by
		/// its maximum, so a larger pool gives a longer bar.
		/// </summary>
		public void HandleStatsChanged(PlayerStats stats)
		{
			this.stats = stats;

			healthBar.Percentage = (float)stats.Health / stats.MaxHealth;
			// Each maximum point is 1.75 pixels wide, up to 800: a maximum of 100 gives 175, and a
			// maximum of 500 gives 875, clamped to 800.
			float width = MathHelper.Clamp(stats.MaxHealth * 1.75f, 0, 800);
			healthBar.SetSize(new Vector2(width, HP_BAR_THICKNESS));
			// The sizes are recomputed from the inside out: the bar, then its padded box (175 + 8
			// = 183), then the row (icon box 32 + gap 10 + 183 = 225 wide).
			healthBarContainer.SetSize(healthBar.Size + CONTAINER_PADDING * 2);
			healthContainer.SetSize(new Vector2(healthIconContainer.Size.X + PADDING_BETWEEN_ICON_AND_BAR + healthBarContainer.Size.X,
				Math.Max(healthIconContainer.Size.Y, healthBarContainer.Size.Y)));

			if (SHOW_AMMO == true)
			{
				ammoBar.Percentage = (float)stats.GetAmmo(AmmoTypeEnum.Primary) / stats.GetMaxAmmo(AmmoTypeEnum.Primary);
				float ammoWidth = MathHelper.Clamp(stats.GetMaxAmmo(AmmoTypeEnum.Primary) * 1.75f, 1, 800);
				ammoBar.SetSize(new Vector2(ammoWidth, HP_BAR_THICKNESS));
				ammoBarContainer.SetSize(ammoBar.Size + CONTAINER_PADDING * 2);
				ammoContainer.SetSize(new Vector2(ammoIconContainer.Size.X + PADDING_BETWEEN_ICON_AND_BAR + ammoBarContainer.Size.X,
					Math.Max(ammoIconContainer.Size.Y, ammoBarContainer.Size.Y)));
			}

			UpdateStrings();
		}

		/// <summary>
		/// Below the threshold, each interpolator fades the background between the two red shades
		/// once and then clears itself, so the next Update call starts one going the other way,
		/// which gives a pulse.
		/// </summary>
		protected void SetLowHealthWarning(float percentage)
		{
			if (percentage < LOW_HEALTH_PERCENTAGE)
			{
				if (lowHealthInterpolator == null)
				{
					// The duration scales with the threshold: Lerp(0.15, 0.50, 0.35) = 0.15 + 0.35
					// * 0.35 = 0.2725.
					lowHealthInterpolator = Core.Singleton<SceneManager>.Instance.CurrentScene.Interpolators.Create(0.0f, 1.0f,
						MathHelper.Lerp(0.15f, 0.50f, LOW_HEALTH_PERCENTAGE), Core.InterpolatorScales.Cubic,
						(step) =>
						{
							healthBar.BackgroundColor = Color.Lerp(lowHealthStartColor, lowHealthTargetColor, step.Value);
						},
						(complete) =>
						{
							// The field is cleared so the next Update creates a new interpolator,
							// and the colours are swapped so that one fades in the reverse
							// direction.
							lowHealthInterpolator = null;

							Color temp = lowHealthTargetColor;
							lowHealthTargetColor = lowHealthStartColor;
							lowHealthStartColor = temp;
						});
				}

				// The brighter green fill marks the low state on top of the pulsing background.
				healthBar.ForegroundColor = Color.Green;
			}
			else
			{
				// Both colours are reset and any running pulse is stopped, so healing above the
				// threshold ends the warning at once.
				healthBar.ForegroundColor = Color.DarkGreen;
				healthBar.BackgroundColor = Color.DarkRed;
				if(lowHealthInterpolator != null)
				{
					lowHealthInterpolator.Stop();
					lowHealthInterpolator = null;
				}
			}
		}

		/// <summary>
		/// Rebuilds both labels from the stored stats, so it requires HandleStatsChanged to have
		/// set stats first.
		/// </summary>
		protected void UpdateStrings()
		{
			healthText.ClearString();
			healthText.Append("HP: ");
			healthText.AppendLong(stats.Health);
			healthText.Append(" / ");
			healthText.AppendLong(stats.MaxHealth);

			if (SHOW_AMMO == true)
			{
				ammoText.ClearString();
				ammoText.Append("Ammo: ");
				ammoText.AppendLong(stats.GetAmmo(AmmoTypeEnum.Primary));
				ammoText.Append(" / ");
				ammoText.AppendLong(stats.GetMaxAmmo(AmmoTypeEnum.Primary));
			}

			// Layout repositions all children after the size changes that HandleStatsChanged made.
			Layout();
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);

			// The check runs every frame, not only when stats change, because it is what keeps the
			// pulse cycle going.
			SetLowHealthWarning(healthBar.Percentage);
		}

		public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
		{
			// Only drawing is skipped during weapon comparison, so Update still runs and keeps the
			// pulse state current.
			bool compareWeaponsActive = ((ZomHUDManager)hudManager).CompareWeaponsActive;

			if (DRAW && compareWeaponsActive == false)
			{
				base.Draw(gameTime, spriteBatch);
			}
		}
	}
}
