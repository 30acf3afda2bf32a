/*
 * Base for props that absorb damage and then vanish. Hits lower health from 100, and reaching zero
 * calls Destroy once, which disables the physics body, deactivates the prop and plays the
 * destruction cue.
 */
using System;
using System.Linq;
using Core;
using Microsoft.Xna.Framework;
using FarseerPhysics.Factories;
using ZomLib.Weapons;

namespace ZomLib.Level.Props
{
    /// <summary>
    /// A generic destructible prop.
    /// </summary>
    public abstract class DestructibleProp : Prop
    {
        protected int health;
        protected bool destroyed;
        protected string destructionCueName;


        /// <summary>
        /// The fixture is created in the current scene's world, so a scene must exist first. The
        /// dynamic body cannot rotate, and its high friction and damping make a pushed prop slide
        /// briefly and stop.
        /// </summary>
        public DestructibleProp(Vector2 position, Vector2 physicsSize, Vector2 renderSize, float density) :
            base(FixtureFactory.CreateRectangle(Singleton<SceneManager>.Instance.CurrentScene.World, physicsSize.X, physicsSize.Y, density, position))
        {
            this.renderDimensions = renderSize;
            
            health = 100;
            destroyed = false;
            
            Activatable = false;

            fixture.Body.BodyType = FarseerPhysics.Dynamics.BodyType.Dynamic;
            fixture.Body.FixedRotation = true;
            fixture.Friction = 0.95f;
            fixture.Body.LinearDamping = 0.9f;
            fixture.Body.AngularDamping = 0.9f;           
        }

        public override void OnRayCollision(RayCollisionData data, IWeaponUser weaponOwner)
        {
            // The reversed hit normal is passed as the direction, so it points into the prop.
            TakeDamage(data.Damage, DamageType.Projectile, weaponOwner, -data.Normal, data.HitPoint);
            base.OnRayCollision(data, weaponOwner);
        }

        public override void TakeDamage(int damage, DamageType damageType, IWeaponUser weaponOwner, Vector2 direction, Vector2 hitPoint)
        {
            if (!destroyed)
            {
                // Clamped at 0: four hits of 30 take health from 100 to 70, 40, 10 and 0,
                // destroying the prop on the fourth. Once destroyed is set, further damage is
                // ignored.
                health = Math.Max(health - damage, 0);
                if (health <= 0)
                {
                    Destroy(weaponOwner);
                }

                base.TakeDamage(damage, damageType, weaponOwner, direction, hitPoint);
            }
        }

        protected virtual void Destroy(IWeaponUser weaponOwner)
        {
            if (!destroyed)
            {
                destroyed = true;
                fixture.Body.Enabled = false;
                this.IsActive = false;
                this.ShowCallout = false;
                Singleton<Audio.AudioManager>.Instance.PlayCue(destructionCueName, fixture.Body.Position);
            }
        }
    }
}
