/*
 * Shows the most recently targeted monster as a health bar labelled with its name, a level line
 * and a line of attribute names, and hides it some time after the last update. HandleTargetUpdate
 * copies the monster's values into the elements and restarts a scene timer, and when that timer
 * fires it clears the stored monster. Draw only draws while a monster is stored and the HUD
 * manager is not comparing weapons. Once the timer clears the target, the elements keep their last
 * values but are no longer shown.
 */
using Core;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using GameStateManagement;
using ZomLib.Stats;
using ZomLib.Weapons;
using ZomLib.Input;
using ZomLib.Monsters;
using ZomLib.Monsters.MonsterAttributes;
using HUD;

namespace ZomLib.HUD
{
    public class TargetDisplay : global::HUD.HUDComponent
    {

       #region Fields

        /// <summary>
        /// These durations go to the scene timer: a live target stays for TIMEOUT, a dead one only
        /// for TIMEOUT_FOR_DEAD_TARGET.
        /// </summary>
        protected static float TIMEOUT = 4.0f;
        protected static float TIMEOUT_FOR_DEAD_TARGET = 1.0f;
        protected static Vector2 CONTAINER_PADDING = new Vector2(4.0f, 4.0f);
        protected static float BORDER_THICKNESS = 2.0f;
        protected static float THIN_BORDER_THICKNESS = 1.0f;
        protected static Vector2 DROP_SHADOW_OFFSET = new Vector2(4.0f, 4.0f);

        protected Monster monster;

        protected HUDContainer healthContainer;
        protected HUDFilledBar healthBar;        
        protected HUDText healthBarText;
        protected HUDText detailText;
        protected HUDText detailTextLine2;

        /// <summary>
        /// The pending hide timer is kept so that a newer update can stop it before it clears the
        /// newer target.
        /// </summary>
        protected Timer timer;

       #endregion

       #region Constructors

        public TargetDisplay(global::HUD.HUDManager hudManager)
            : base(hudManager, new Vector2(550.0f, 100.0f), false)
        {
        }

       #endregion

       #region Methods

        public override void LoadContent(ContentManager content)
        {
            // The container is the bar size plus padding on both sides, so 550 by 50 plus 8 by 8
            // gives 558 by 58, a 4-pixel frame around the bar.
            healthContainer = new HUDContainer(new Vector2(550, 50.0f) + CONTAINER_PADDING * 2.0f);
            healthContainer.BackgroundColor = Color.White;
            healthContainer.HasBorder = true;
            healthContainer.BorderThickness = BORDER_THICKNESS;
            healthContainer.BorderColor = Color.Black;
            healthContainer.HasDropShadow = true;
            healthContainer.DropShadowColor = Color.Black;
            healthContainer.DropShadowOffset = DROP_SHADOW_OFFSET;
            healthBar = new HUDFilledBar(new Vector2(550, 50.0f));
            healthBar.BackgroundColor = Color.DarkRed;
            healthBar.ForegroundColor = Color.DarkGreen;
            healthBar.HasBorder = true;
            healthBar.BorderColor = Color.Black;
            healthBar.BorderThickness = THIN_BORDER_THICKNESS;
            healthBarText = new HUDText(ScreenManager.Instance.HudManager.HudFont24, 25);
            healthBarText.TextAlignment = HUDText.TextAlignmentEnum.Center;
            healthBarText.Tint = Color.White;
            healthBarText.HasTextDropShadow = true;
            healthBarText.TextDropShadowColor = Color.Black;
            detailText = new HUDText(ScreenManager.Instance.HudManager.HudFont14, 25);
            detailText.TextAlignment = HUDText.TextAlignmentEnum.Center;
            detailText.Tint = Color.White;
            detailText.HasTextDropShadow = true;
            detailText.TextDropShadowColor = Color.Black;
            detailTextLine2 = new HUDText(ScreenManager.Instance.HudManager.HudFont14, 35);
            detailTextLine2.TextAlignment = HUDText.TextAlignmentEnum.Center;
            detailTextLine2.Tint = Color.White;
            detailTextLine2.HasTextDropShadow = true;
            detailTextLine2.TextDropShadowColor = Color.Black;

            this.AddElement(healthContainer, new AlignmentConstraints() { AlignmentType = Alignment.TopCenter });
            healthContainer.AddElement(healthBar, new AlignmentConstraints() { AlignmentType = Alignment.Center });
            healthBar.AddElement(healthBarText, new AlignmentConstraints() { AlignmentType = Alignment.Center, AllowOutsideSafeArea = true });
            this.AddElement(detailText, new AlignmentConstraints() { AlignmentType = Alignment.Center, AllowOutsideSafeArea = true });
            this.AddElement(detailTextLine2, new AlignmentConstraints() { AlignmentType = Alignment.BottomCenter, AllowOutsideSafeArea = true });
        }

        /// <summary>
        /// The monster must not be null, since its name, level, attributes and health are read
        /// without a check.
        /// </summary>
        public void HandleTargetUpdate(Monster monster)
        {
            this.monster = monster;

            healthBarText.ClearString();
            healthBarText.Append(monster.Name);
            detailText.ClearString();
            detailText.Append("Level ");
            detailText.AppendLong(monster.Level);
            detailTextLine2.ClearString();
            // Each name is followed by a space, so attributes A and B become "A B " with a
            // trailing space; with no attributes the line stays empty.
            foreach (var monsterAttribute in monster.Attributes)
            {
                detailTextLine2.Append(monsterAttribute.Name);
                detailTextLine2.Append(" ");
            }

            // Both values are cast to float so the ratio keeps its fraction: 30 of 120 health
            // gives 0.25.
            healthBar.Percentage = (float)monster.Health / (float)monster.MaxHealth;

            // The running timer is stopped first; otherwise an earlier target's timeout could
            // clear this target early, and every update would add another timer.
            if (timer != null)
            {
                timer.Stop();
                timer = null;
            }

            var timeout = TIMEOUT;

            //Shorter timeout for dead targets
            if (monster.Health <= 0)
            {
                timeout = TIMEOUT_FOR_DEAD_TARGET;
            }

            // The callback clears the target, which hides the display, and also the timer
            // reference, so the next update has nothing to stop.
            timer = SceneManager.Instance.CurrentScene.Timers.Create(timeout, false, delegate(Timer onTimeout)
            {
                this.monster = null;
                timer = null;
            });
        }

        /// <summary>
        /// The cast requires hudManager to be a ZomHUDManager; any other manager makes it throw
        /// InvalidCastException.
        /// </summary>
        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            var isCompareWeaponsActive = ((ZomHUDManager)hudManager).CompareWeaponsActive;

            //Do not draw target info while the user is comparing weapons
            if (monster != null && !isCompareWeaponsActive)
            {
                base.Draw(gameTime, spriteBatch);
            }
        }

       #endregion

    }
}
