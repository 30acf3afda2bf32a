/*
 * Draws two stacked bars under the player's body. One is filled by the share of rounds left in the
 * current gun's clip. The other sweeps from empty to full over the gun's reload time. The display
 * tracks the equipped gun through the player's WeaponChanged event, and it listens to that gun's
 * ReloadEvent to start a scene interpolator that drives the reload bar. Update moves both bars in
 * world meters each frame, hides the display when no gun is held, and drops any running
 * interpolator once the gun leaves the Reloading state.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using HUD;
using ZomLib.Weapons;
using Core;

namespace ZomLib.HUD
{
    public class ClipStatusDisplay : HUDComponent
    {
        protected HUDFilledBar clipBar;
        protected HUDFilledBar reloadBar;
        protected Interpolator reloadInterpolator;
        protected GunWeapon currentWeapon;

        protected Player player;
        /// <summary>
        /// The setter detaches the handler from the previous player before attaching it to the new
        /// one. After that, weapon changes on the replaced player no longer reach this display.
        /// </summary>
        public Player Player
        {
            get
            {
                return player;
            }
            set
            {
                if (player != null)
                {
                    player.WeaponChanged -= HandleWeaponChanged;
                }
                player = value;
                player.WeaponChanged += HandleWeaponChanged;
            }
        }

        protected Color NORMAL_BG_COLOR = Color.DarkRed;
        protected Color NORMAL_FG_COLOR = Color.LightBlue;
        protected Color RELOADING_BG_COLOR = Color.DarkRed;
        protected Color RELOADING_FG_COLOR = Color.Orange;

        protected Vector2 SIZE = new Vector2(75.0f, 7.0f);

        public ClipStatusDisplay(HUDManager hudManager) :
            base(hudManager, new Vector2(5), true)
        {
        }

        /// <summary>
        /// Moves the ReloadEvent subscription from the old gun to the new one and finishes any
        /// reload animation left from the old gun. Passing null leaves no gun, and Update then
        /// hides the display.
        /// </summary>
        public void SetWeapon(GunWeapon weapon)
        {
            if (currentWeapon != null)
            {
                currentWeapon.ReloadEvent -= HandleWeaponReload;
            }
            currentWeapon = weapon;
            if (currentWeapon != null)
            {
                currentWeapon.ReloadEvent += HandleWeaponReload;
            }
            ResetReload();
        }

        public void HandleWeaponChanged(Weapon newWeapon)
        {
            // The as cast yields null for weapons that are not guns, so the display hides instead
            // of reading a clip that does not exist.
            SetWeapon(newWeapon as GunWeapon);
        }

        public override void LoadContent(ContentManager content)
        {
            // SIZE is in pixels. It is converted to meters because the bars are placed relative to
            // the body's world position.
            clipBar = new HUDFilledBar(SIZE * Units.MetersPerPixel)
            {
                BackgroundColor = NORMAL_BG_COLOR,
                ForegroundColor = NORMAL_FG_COLOR
            };

            reloadBar = new HUDFilledBar(SIZE * Units.MetersPerPixel)
            {
                BackgroundColor = RELOADING_BG_COLOR,
                ForegroundColor = RELOADING_FG_COLOR
            };
        }

        public void ResetReload()
        {
            // The interpolator is forced to its end before its reference is dropped. The null
            // check makes repeated calls harmless, which matters because Update calls this every
            // frame outside a reload.
            if (reloadInterpolator != null)
            {
                reloadInterpolator.ForceFinish();
                reloadInterpolator = null;
            }
        }

        public void HandleWeaponReload(object sender, EventArgs e)
        {
            // Runs from 0 to 1 over GetReloadTime and writes the progress into the reload bar. For
            // a shotgun this is the time for one shell, so the bar refills once per shell.
            reloadInterpolator = Singleton<SceneManager>.Instance.CurrentScene.Interpolators.Create(0, 1, currentWeapon.GetReloadTime(),
                delegate(Interpolator reloadProgress)
                {
                    reloadBar.Percentage = reloadProgress.Progress;
                },
                null);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            if (currentWeapon != null)
            {
                Visible = true;
                // Each bar is shifted left by half its width so it is centred under the body. The
                // reload bar sits one clip-bar height lower.
                clipBar.SetPosition(Player.Fixture.Body.Position + new Vector2(-clipBar.Size.X / 2,
                    Player.RENDER_SIZE + 0.3f));
                reloadBar.SetPosition(Player.Fixture.Body.Position + new Vector2(-reloadBar.Size.X / 2,
                    Player.RENDER_SIZE + 0.3f + clipBar.Size.Y));
                // For example, 12 rounds in a 30-round clip gives 0.4.
                clipBar.Percentage = (float)currentWeapon.AmmoInClip / (float)currentWeapon.CalculateModClipSize();
                if (currentWeapon.WeaponState == WeaponState.Reloading)
                {
                    reloadBar.Visible = true;
                }
                else
                {
                    // Leaving the Reloading state, whether the reload completed or was cancelled,
                    // clears the animation so the next reload starts from zero.
                    reloadBar.Visible = false;
                    ResetReload();
                }
            }
            else
            {
                Visible = false;
            }
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (currentWeapon != null)
            {
                clipBar.Draw(gameTime, spriteBatch);
                reloadBar.Draw(gameTime, spriteBatch);
            }
        }
    }
}
