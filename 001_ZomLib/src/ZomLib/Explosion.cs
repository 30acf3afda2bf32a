/*
 * Wraps a Farseer explosion with effects and damage. Initialize builds it on the current scene's
 * world and chooses which collision categories it affects; it must run before CreateExplosion.
 * CreateExplosion applies the physics impulse, spawns the explosion effect, a scorch decal and a
 * sound, then damages every affected fixture whose user data is set and is not a StaticMapObject.
 * Damage falls off with squared distance, and the explosion's owner takes half.
 */
namespace ZomLib
{
using System.Collections.Generic;
using Core;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Common.PhysicsLogic;
    using Microsoft.Xna.Framework;
    using ZomLib.Audio;
    using ZomLib.Level;
    using global::ZomLib.Weapons;

    public class Explosion
    {
        public void Initialize()
        {
            this.explosion = new FarseerPhysics.Common.PhysicsLogic.Explosion(Singleton<SceneManager>.Instance.CurrentScene.World);
            
            // The filter starts empty, then enables categories 1, 2 and 3 and disables category 6.
            explosion.FilterData.EnabledOnCategories = Category.None;
            explosion.FilterData.AddEnabledCategory(Category.Cat2);
            explosion.FilterData.AddEnabledCategory(Category.Cat3);
            explosion.FilterData.AddEnabledCategory(Category.Cat1);
            
            explosion.FilterData.AddDisabledCategory(Category.Cat6);
        }

        public void CreateExplosion(IWeaponUser weaponOwner, Vector2 position, float renderScale, float radius, float force, int maxDamage)
        {
            Dictionary<Fixture, List<Vector2>> result = explosion.Activate(position, radius, force);

            Singleton<SceneManager>.Instance.CurrentScene.EffectsManager.AddExplosion(position, Vector2.Zero, renderScale);
            Singleton<SceneManager>.Instance.CurrentScene.EffectsManager.AddDecal(position, renderScale, scorchTextureName, Color.White);
            Singleton<AudioManager>.Instance.PlayCue("explosion", position);

            foreach (var kvp in result)
            {
                Fixture fixture = kvp.Key;

                if (fixture.UserData != null && !(fixture.UserData is StaticMapObject))
                {
                    Vector2 delta = position - fixture.Body.Position;
                    float distanceSquared = delta.LengthSquared();
                    // The delta points from the fixture toward the blast, so the negated value
                    // passed on points away from it.
                    delta.Normalize();
                    
                    // Falloff is quadratic. For example, at half the radius the ratio is 0.25, so
                    // 100 max damage gives 75. The cast drops fractions.
                    int damage = (int)MathHelper.Lerp(maxDamage, 0, MathHelper.Min(distanceSquared / (radius * radius), 1f));
                    if (fixture.UserData == weaponOwner)
                    {
                        // Integer division rounds down, so 75 becomes 37.
                        damage /= 2;
                    }

                    (fixture.UserData as PhysicsObject).TakeDamage(damage, DamageType.Explosion, weaponOwner, -delta, fixture.Body.Position);
                }
            }
        }

        protected string scorchTextureName = "scorch_1";
        protected FarseerPhysics.Common.PhysicsLogic.Explosion explosion;
    }
}
