/*
 * Draws and animates the player's body, aimed arm, weapons, recoil kick and muzzle flashes, plus a
 * rotated minimap marker. LoadContent must run first: it builds the walk, idle and corpse
 * animations from the shared sprite sheet, works out the pixel-to-world scale and creates the
 * flash pool. Each frame, Update reads the player's velocity and last aiming vector, sets one of
 * four facing flags and picks the matching animation. Draw then layers the arm, weapons and body
 * in an order that depends on those flags. AddRecoil and AddMuzzleFlash are called on shots, and
 * they feed recoilOffset and the flash pool that DrawWeapon reads.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using SpriteSheetRuntime;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using Tweaker;
using Core;
using ZomLib.Weapons;

namespace ZomLib {
	public class PlayerModel {

		protected Player player;
		protected SpriteSheet spriteSheet;
		protected Vector2 scale;

		protected SpriteSheetAnimationPlayer animPlayer;
		
		//Body Animations
		protected SpriteSheetAnimation sideWalkAnim;
		protected SpriteSheetAnimation sideIdleAnim;
		protected SpriteSheetAnimation frontWalkAnim;
		protected SpriteSheetAnimation frontIdleAnim;
		protected SpriteSheetAnimation backWalkAnim;
		protected SpriteSheetAnimation backIdleAnim;
		protected SpriteSheetAnimation corpseAnim;
		
		public static readonly float RENDER_SIZE = 1.5f;
		
		protected static readonly float ANIM_SIDE_FRAME_TIME = 0.15f;
		protected static readonly float ANIM_FRONT_BACK_FRAME_TIME = 0.15f;
		protected static readonly float ANIM_IDLE_FRAME_TIME = 0.5f;
		
		
		/// <summary>
		/// UpdateFacing keeps exactly one of these four flags true, and Draw and DrawWeapon branch
		/// on them; every facing except right is drawn flipped horizontally.
		/// </summary>
		protected bool facingRight;
		protected bool facingLeft;
		protected bool facingUp;
		protected bool facingDown;

		protected string armSpriteIndex;

		protected Vector2 armTextureOrigin;

		protected static Vector2 ARM_ORIGIN_SIDE = new Vector2(-8, 16);
		protected static Vector2 ARM_ORIGIN_BACK = new Vector2(0, -12);
		protected static Vector2 ARM_ORIGIN_FRONT = new Vector2(0, 6);
		/// <summary>
		/// Offset from the body position to the shoulder in world units: one of the ARM_ORIGIN_*
		/// pixel offsets multiplied by scale.
		/// </summary>
		protected Vector2 armAnchor;

		protected Vector2 localMeleeAnchor;
		
		/// <summary>
		/// This is compared against the squared linear speed, so with 1.0 any speed of at least 1
		/// counts as moving.
		/// </summary>
		[TweakFloat(0, 25)]
		protected static float ANIM_THRESHOLD = 1.0f;

		[TweakFloat(5, 30)]
		protected static float MINIMAP_ICON_SCALE = 14.0f;

		protected string minimapIconSpriteIndexName = "player_minimap_icon";
		protected Vector2 minimapIconScale;

		
		protected Interpolator recoilInterpolator;
		/// <summary>
		/// Set by the interpolator that AddRecoil starts, and turned into extra arm rotation in
		/// DrawWeapon.
		/// </summary>
		protected float recoilOffset;

		//Muzzle Flashes
		protected Pool<MuzzleFlash> muzzleFlashes;

		public void LoadContent(ContentManager content, Player player, SpriteSheet spriteSheet) {
			this.player = player;
			this.spriteSheet = spriteSheet;

			sideWalkAnim = new SpriteSheetAnimation(spriteSheet, new List<string>() {
				"player_side",
				"player_side_1",
				"player_side_2",
				"player_side_3",
				"player_side_4",
				"player_side_5"
			}, ANIM_SIDE_FRAME_TIME, false);

			sideIdleAnim = new SpriteSheetAnimation(spriteSheet, new List<string>() {
				"player_side_idle_1",
				"player_side_idle_2"
			}, ANIM_IDLE_FRAME_TIME, false);

			frontWalkAnim = new SpriteSheetAnimation(spriteSheet, new List<string>() {
				"player_front",
				"player_front_1",
				"player_front_2",
				"player_front_3",
				"player_front_4",
				"player_front_5"
			}, ANIM_FRONT_BACK_FRAME_TIME, false);

			frontIdleAnim = new SpriteSheetAnimation(spriteSheet, new List<string>() {
				"player_front_idle_1",
				"player_front_idle_2"
			}, ANIM_IDLE_FRAME_TIME, false);


			backWalkAnim = new SpriteSheetAnimation(spriteSheet, new List<string>() {
				"player_back",
				"player_back_1",
				"player_back_2",
				"player_back_3",
				"player_back_4",
				"player_back_5"
			}, ANIM_FRONT_BACK_FRAME_TIME, false);

			backIdleAnim = new SpriteSheetAnimation(spriteSheet, new List<string>() {
				"player_back_idle_1",
				"player_back_idle_2"
			}, ANIM_IDLE_FRAME_TIME, false);

			corpseAnim = new SpriteSheetAnimation(spriteSheet, new List<string>() {
				"player_corpse"
			}, ANIM_IDLE_FRAME_TIME, false);


			Vector2 renderDimensions = player.RenderDimensions;

			Rectangle frameRectangle = sideWalkAnim.GetFrameRectangle(0);
			// Scale turns sprite pixels into world units so that the first side-walk frame fills
			// RenderDimensions; a 64-pixel-wide frame with a render width of 1.5 gives 1.5 / 64,
			// about 0.023 per pixel. Every animation uses this one scale, so frames of another
			// size would draw larger or smaller.
			scale = new Vector2(renderDimensions.X / frameRectangle.Width, renderDimensions.Y / frameRectangle.Height);
			// The minimap icon uses the same frame width, so a 64-pixel frame gives 14 / 64 on
			// both axes.
			minimapIconScale = new Vector2(MINIMAP_ICON_SCALE / frameRectangle.Width);

			//Setup the player arms
			armSpriteIndex = "arm_pistol";
			armTextureOrigin = new Vector2(16, 32);
			armAnchor = new Vector2(-8 * scale.X, 16 * scale.Y);

			//Setup the animation player
			animPlayer = new SpriteSheetAnimationPlayer();
			animPlayer.Scale = scale;
			animPlayer.PlayAnimation(sideWalkAnim, 0, 0.0f);

			//Create a pool of MuzzleFlashes to draw on each shot
			muzzleFlashes = new Pool<MuzzleFlash>(20, flash => { return flash.IsValid; });
		}


		#region Update and Draw Methods

		public void Update(GameTime gameTime) {

			// LengthSquared avoids a square root; a speed of 0.9 gives 0.81, which is below the
			// threshold of 1.0, so the idle animation plays.
			bool playerIsMoving = player.Fixture.Body.LinearVelocity.LengthSquared() >= PlayerModel.ANIM_THRESHOLD;
			float aimAngle = (float)Math.Atan2(player.LastAimingVector.Y, player.LastAimingVector.X);
			aimAngle = Units.WrapAngle(aimAngle);
			// Facing follows where the player aims, not where they move, so backing away while
			// aiming forward keeps the same facing.
			UpdateFacing(aimAngle);

			// A dead player always shows the corpse frame, whatever the facing.
			if(player.IsAlive) {
				if(facingRight || facingLeft) {
					if(playerIsMoving) {
						animPlayer.PlayAnimation(sideWalkAnim, 0, 0.0f);
					} else {
						animPlayer.PlayAnimation(sideIdleAnim, 0, 0.0f);
					}

				} else if(facingDown) {
					if(playerIsMoving) {
						animPlayer.PlayAnimation(frontWalkAnim, 0, 0.0f);
					} else {
						animPlayer.PlayAnimation(frontIdleAnim, 0, 0.0f);
					}

				} else if(facingUp) {
					if(playerIsMoving) {
						animPlayer.PlayAnimation(backWalkAnim, 0, 0.0f);
					} else {
						animPlayer.PlayAnimation(backIdleAnim, 0, 0.0f);
					}
				}

			} else {
				animPlayer.PlayAnimation(corpseAnim, 0, 0.0f);
			}

			animPlayer.Update(gameTime);

			// Gives the pool its per-frame chance to reclaim flashes whose IsValid is false, which
			// is the test passed to it in LoadContent.
			muzzleFlashes.CleanUp();
		}

		public void AddRecoil(float intensity) {
			// Any running recoil is stopped before a new one starts, so rapid shots restart the
			// kick instead of running two interpolators at once.
			if(recoilInterpolator != null) {
				recoilInterpolator.Stop();
			}

			recoilInterpolator = Singleton<SceneManager>.Instance.CurrentScene.Interpolators.Create(1.0f, 0.0f, 0.2f, step => {
				// recoilOffset is the interpolated value times intensity; with intensity 0.5, a
				// value of 1.0 gives 0.5, which DrawWeapon turns into 30 degrees.
				recoilOffset = step.Value * intensity;
			});
		}

		public void AddMuzzleFlash() {
			float rand = (float)Singleton<SceneManager>.Instance.CurrentScene.Rand.NextDouble();
			Rectangle spriteSource;
			// NextDouble is uniform in [0, 1), so each of the three flash sprites is picked about
			// one time in three.
			if(rand < 0.33f) {
				spriteSource = spriteSheet.SourceRectangle("muzzle_1");
			} else if(rand < 0.66f) {
				spriteSource = spriteSheet.SourceRectangle("muzzle_2");
			} else {
				spriteSource = spriteSheet.SourceRectangle("muzzle_3");
			}

			MuzzleFlash muzzleFlash = muzzleFlashes.New();
			muzzleFlash.Respawn(new Vector2(1.5f), spriteSheet.Texture, spriteSource, 0.25f, Singleton<SceneManager>.Instance.CurrentScene.Rand.NextDouble() > 0.5);
		}

		public void UpdateFacing(float angleInRadians) {
			// The aim angle falls into four 90-degree sectors centred on the axes. Screen Y grows
			// downward, so a negative angle aims up: 0.5 rad is right, -1.57 is up, 1.57 is down
			// and 3.0 is left. Left and right share the side anchor because DrawWeapon mirrors its
			// X for the left side.
			if(angleInRadians > -MathHelper.PiOver4 && angleInRadians < MathHelper.PiOver4) {
				facingRight = true;
				facingLeft = facingUp = facingDown = false;

				armAnchor = ARM_ORIGIN_SIDE * scale;

			} else if(angleInRadians > (3 * MathHelper.PiOver4) || angleInRadians < -(3 * MathHelper.PiOver4)) {
				facingLeft = true;
				facingRight = facingUp = facingDown = false;

				armAnchor = ARM_ORIGIN_SIDE * scale;

			} else if(angleInRadians > -(3 * MathHelper.PiOver4) && angleInRadians < -MathHelper.PiOver4) {
				facingUp = true;
				facingRight = facingLeft = facingDown = false;

				armAnchor = ARM_ORIGIN_BACK * scale;

			} else {
				facingDown = true;
				facingRight = facingLeft = facingUp = false;

				armAnchor = ARM_ORIGIN_FRONT * scale;
			}
		}

		public void Draw(GameTime gameTime, SpriteBatch spriteBatch) {
			// The arm and gun are drawn only when a current weapon exists and the melee weapon is
			// not mid-swing, so a swing hides the gun arm.
			bool hasActiveWeapon = player.CurrentWeapon != null && (player.MeleeWeapon == null || player.MeleeWeapon.WeaponState != WeaponState.Firing);
			bool isReloading = hasActiveWeapon && player.CurrentWeapon.WeaponState == WeaponState.Reloading;

			// When facing up, the arm and melee weapon are drawn before the body so that, in call
			// order, the body covers them; for every other facing they are drawn after it.
			if(facingUp && !isReloading) {
				if(hasActiveWeapon)
					DrawWeapon(spriteBatch, isReloading);
			}

			if(facingUp && player.MeleeWeapon != null)
				player.MeleeWeapon.Draw(gameTime, spriteBatch);


			// The body sprite is mirrored for every facing except right, which is why DrawWeapon
			// mirrors the arm anchor and origin on the left side.
			animPlayer.Draw(gameTime, spriteBatch, player.Fixture.Body.Position, player.Fixture.Body.Rotation, facingRight ? SpriteEffects.None : SpriteEffects.FlipHorizontally, Color.White);

			if(!facingUp) {
				if(hasActiveWeapon)
					DrawWeapon(spriteBatch, isReloading);
			}

			if(player.CurrentWeapon != null)
				player.CurrentWeapon.Draw(gameTime, spriteBatch);

			if(!facingUp) {
				if(player.MeleeWeapon != null)
					player.MeleeWeapon.Draw(gameTime, spriteBatch);
			}
		}

		private void DrawWeapon(SpriteBatch spriteBatch, bool reloading) {

			// Mirrors the pivot across the 128-pixel arm sprite width: the origin (16, 32) becomes
			// (112, 32) for the flipped sprite.
			Vector2 armRightOrigin = new Vector2(128 - armTextureOrigin.X, armTextureOrigin.Y); //Flip the right arm
			Vector2 armLeftAnchor = new Vector2(-armAnchor.X, armAnchor.Y); //Flip the left arm

            // Adds pi when not facing right, because the flipped sprite points the other way;
            // aiming straight left (pi) then gives 2 pi, a level arm.
            float armRotation = (float)(Math.Atan2(player.LastAimingVector.Y, player.LastAimingVector.X) + (facingRight ? 0 : Math.PI));

			if(reloading) {
                // While reloading, the arm ignores the aim and is held at a fixed 45 degrees, with
                // the sign negated for the flipped side.
                armRotation = facingRight ? MathHelper.ToRadians(45) : MathHelper.ToRadians(-45);
			}

			// recoilOffset adds up to 60 degrees of rotation per unit. The sign is negated only
			// when facing right, and the flipped facings keep the positive sign.
			float interpolatedRecoilRotationOffset = recoilOffset * MathHelper.ToRadians(60.0f);
			if(!facingUp && facingRight) {
				interpolatedRecoilRotationOffset = -interpolatedRecoilRotationOffset;
			}
			float recoilArmRotation = armRotation + interpolatedRecoilRotationOffset;

			spriteBatch.Draw(
				spriteSheet.Texture,
				player.Fixture.Body.Position +  (facingRight ? armAnchor : armLeftAnchor),
				spriteSheet.SourceRectangle(facingDown ? player.CurrentWeapon.ArmFrontSpriteName : facingUp ? player.CurrentWeapon.ArmBackSpriteName : player.CurrentWeapon.ArmSideSpriteName),
				Color.White, recoilArmRotation, facingRight ? armTextureOrigin : armRightOrigin,
				scale, facingRight ? SpriteEffects.None : SpriteEffects.FlipHorizontally, 0.0f);

			//Draw Muzzle Flashes
			for(int i = 0; i < muzzleFlashes.ValidCount; ++i) {
				// Flashes use the recoiled arm rotation, so they follow the gun's kick.
				muzzleFlashes[i].Draw(spriteBatch, player.Position, recoilArmRotation, facingRight);
			}
		}

		public void DrawMinimapIcon(GameTime gameTime, SpriteBatch spriteBatch) {
			// The marker is rotated to the aim direction, pivoted at (32, 32) in source pixels,
			// and tinted orange.
			spriteBatch.Draw(Singleton<SceneManager>.Instance.CurrentScene.AssetManager.SpriteSheet.Texture, 
				player.Fixture.Body.Position, 
				Singleton<SceneManager>.Instance.CurrentScene.AssetManager.SpriteSheet.SourceRectangle(minimapIconSpriteIndexName), 
				Color.Orange,
				(float)Math.Atan2(player.LastAimingVector.Y, player.LastAimingVector.X), 
				new Vector2(32), 
				minimapIconScale, SpriteEffects.None, 0.0f);
		}


		#endregion
	}
}
