/*
 * Implements a swinging melee weapon. Fire rolls damage, attaches a DamageCircle of radius Range
 * to the owner's body at the muzzle point and activates it, then animates a 97-degree arc that
 * Draw renders. The cycle CanFire → Firing → Cooldown → CanFire gates firing. After damageTime the
 * circle is deactivated, and after the rest of the fire-rate period the weapon can fire again.
 * Each damage bound is the base damage scaled by the item percentage mods, plus the owner's melee
 * damage times the fire rate. BindToWorld must be called before Fire, since it creates the damage
 * circle.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Collision;
using FarseerPhysics.Factories;
using Core;
using ZomDataTypes;
using ZomLib.Monsters;
using ZomLib.Audio;

namespace ZomLib.Weapons
{
    public class MeleeWeapon : Weapon
    {
        /// <summary>
        /// Total angle the swing sprite sweeps, about 1.69 radians.
        /// </summary>
        private static float MELEE_ANIMATION_ARC = MathHelper.ToRadians(97.0f);

        public float Range { get; set; }

        /// <summary>
        /// Left out of XML serialization because BindToWorld builds it from Range.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        protected DamageCircle damageCircle;

        public float DamageTime { get { return damageTime; } set { damageTime = value; } }

        /// <summary>
        /// Length of both the damage window and the swing animation; it is also subtracted from the
        /// fire rate to give the cooldown.
        /// </summary>
        protected float damageTime;

        public string MeleeSpriteName { get; set; }

        /// <summary>
        /// Owner-local muzzle offset captured in Fire; the sign of its X picks the swing direction
        /// and the sprite flip.
        /// </summary>
        protected Vector2 localAnchor;

        /// <summary>
        /// Current swing angle, written by the interpolator and read by Draw.
        /// </summary>
        protected float rotation;

        public MeleeWeapon()
            : base(CarryTypeEnum.Melee)
        {
            this.weaponState = WeaponState.CanFire;
        }

        public override void BindToWorld(World world)
        {
            damageCircle = new DamageCircle(world, Range, null);
            damageCircle.DamageType = DamageType.Melee;

            base.BindToWorld(world);
        }

        public override void UpdateState()
        {

        }

        /// <summary>
        /// Calculate the final lower bound damage value after equipment
        /// and all other bonuses / penalties are applied.
        /// </summary>
        /// <returns>Modified lower bound damage.</returns>
        public override int CalculateModDamageLowerBound() 
        { 
            // The scaled value is floored, so a base of 7 with a 1.5 mod gives 10.
            int result = this.BaseDamageLowerBound;

            // FINAL
            int finalRounded = (int)Math.Floor((double)(result * Items.ItemUtil.GetDamagePercentMod(this)));

            return finalRounded; 
        }

        public override int CalculateFinalDamageLowerBound()
        {
            int result = this.CalculateModDamageLowerBound();

            // The owner's melee damage is multiplied by the modded fire rate, so a longer swing
            // period gains more from stats; 4 × 1.5 adds 6 to the modded bound.
            float damageWithStats = Owner.GetCharacterMeleeDamage() * CalculateModFireRate();

            int finalResult = result + (int)Math.Floor(damageWithStats);
            return finalResult;
        }

        /// <summary>
        /// Calculate the final upper bound damage value after equipment
        /// and all other bonuses / penalties are applied.
        /// </summary>
        /// <returns>Modified upper bound damage.</returns>
        public override int CalculateModDamageUpperBound() 
        {
            int result = this.BaseDamageUpperBound;

            // FINAL
            int finalRounded = (int)Math.Floor((double)(result * Items.ItemUtil.GetDamagePercentMod(this)));

            return finalRounded; 
        }

        public override int CalculateFinalDamageUpperBound()
        {
            // Same steps as the lower bound, so both bounds receive the identical stat bonus.
            int result = this.CalculateModDamageUpperBound();

            float damageWithStats = Owner.GetCharacterMeleeDamage() * CalculateModFireRate();

            int finalResult = result + (int)Math.Floor(damageWithStats);
            return finalResult;
        }

        public override void Fire(Vector2 direction)
        {
            // Calls are ignored unless the state is CanFire, so swings cannot overlap during
            // Firing or Cooldown.
            if (this.weaponState == WeaponState.CanFire)
            {
                int damage = this.GetRandomDamage();
                damageCircle.Damage = damage;

                damageCircle.Force = this.Force;
                damageCircle.Owner = Owner;

                // The anchor is recomputed on every swing from the owner's current muzzle offset.
                localAnchor = Owner.GetLocalMuzzlePosition();
                damageCircle.Fixture.Body.Position = Owner.GetWorldMuzzlePosition();
                // Moved to the world muzzle point first, then attached to the owner's fixture at
                // the local anchor.
                damageCircle.AttachToFixture(Singleton<SceneManager>.Instance.CurrentScene.World, Owner.Fixture, localAnchor);
                damageCircle.Activate();
                Singleton<AudioManager>.Instance.PlayCue(this.FireSoundCueName, Owner.GetAudioEmitter());

                weaponState = WeaponState.Firing;

                // Angle of the anchor from the owner's centre; the swing begins half an arc to one
                // side of it.
                float startingRotation = (float)Math.Atan2(localAnchor.Y, localAnchor.X);

                bool startingDirection = (localAnchor.X >= 0);

                // With anchor (1, 0) the swing runs from 48.5° to 145.5°. With anchor (−1, 0),
                // atan2 gives π, so it starts at −48.5° and sweeps to −145.5°.
                if (startingDirection)
                {
                    startingRotation += MELEE_ANIMATION_ARC / 2f;
                }
                else
                {
                    startingRotation -= MathHelper.Pi + (MELEE_ANIMATION_ARC / 2f);
                }

                this.rotation = startingRotation;

                // Set up an interpolator to slice the enemy
                Singleton<SceneManager>.Instance.CurrentScene.Interpolators.Create(
                    startingRotation, startingRotation + (startingDirection ? MELEE_ANIMATION_ARC : -MELEE_ANIMATION_ARC),
                    damageTime, interpolatedRotation =>
                    {
                        rotation = interpolatedRotation.Value;
                    });

                // When damageTime is up the circle stops dealing damage; the inner timer waits out
                // the rest of the fire-rate period, so a full cycle lasts CalculateModFireRate().
                Singleton<SceneManager>.Instance.CurrentScene.Timers.Create(damageTime, false, deactivate =>
                {
                    weaponState = WeaponState.Cooldown;
                    damageCircle.Deactivate();

                    Singleton<SceneManager>.Instance.CurrentScene.Timers.Create(this.CalculateModFireRate() - damageTime, false, canFire =>
                    {
                        weaponState = WeaponState.CanFire;
                    });
                });

                // Listeners are told only about swings that actually started.
                OnFire(this);
            }
        }

        public override bool Reload()
        {
            // Melee has no ammo to reload, so this always reports false.
            return false;
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (this.weaponState == WeaponState.Firing)
            {
                Rectangle sourceRectangle = Singleton<SceneManager>.Instance.CurrentScene.AssetManager.PlayerSpriteSheet.SourceRectangle(MeleeSpriteName);
                // Scales the sprite so it is drawn at 1.5 × Range on each axis, whatever the size
                // of the source rectangle.
                Vector2 spriteRatio = new Vector2(Range / sourceRectangle.Width, Range / sourceRectangle.Height) * 1.5f;
                // Fixed pivot, in source pixels, about which the sprite rotates at the owner's
                // position.
                Vector2 origin = new Vector2(64, 160);

                // Left-facing swings are flipped vertically to mirror the arc.
                bool useFlip = (localAnchor.X >= 0);

                spriteBatch.Draw(Singleton<SceneManager>.Instance.CurrentScene.AssetManager.PlayerSpriteSheet.Texture, Owner.Fixture.Body.Position,
                    sourceRectangle, Color.White, rotation, origin, spriteRatio, useFlip ? SpriteEffects.None : SpriteEffects.FlipVertically, -0.75f);
                base.Draw(gameTime, spriteBatch);
            }
        }

        /// <summary>
        /// Ends the damage window from outside without changing weaponState.
        /// </summary>
        internal void DeactivateDamageCircle()
        {
            damageCircle.Deactivate();
        }
    }
}
