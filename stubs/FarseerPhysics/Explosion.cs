/*
 * Stands in for the Farseer physics engine's API, handing the work to Aether.Physics2D.
 * Explosion runs Aether's RealExplosion (rays from the centre, so walls shield what lies behind
 * them) with the categories of its FilterData, and reports the fixtures it pushed.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;
using AetherCategory = nkast.Aether.Physics2D.Dynamics.Category;
using RealExplosion = nkast.Aether.Physics2D.Common.PhysicsLogic.RealExplosion;

namespace FarseerPhysics.Common.PhysicsLogic
{
    /// <summary>
    /// Which fixture categories a physics logic acts on: disabled categories win, otherwise a
    /// body counts when one of its fixtures is in an enabled category.
    /// </summary>
    public class FilterData
    {
        public Category EnabledOnCategories = Category.All;
        public Category DisabledOnCategories = Category.None;

        public void AddEnabledCategory(Category category)
        {
            EnabledOnCategories |= category;
        }

        public void AddDisabledCategory(Category category)
        {
            DisabledOnCategories |= category;
        }
    }

    public class Explosion
    {
        private readonly RealExplosion aether;

        public Explosion(World world)
        {
            aether = new RealExplosion(world.aether);
            FilterData = new FilterData();
        }

        public FilterData FilterData { get; private set; }

        /// <summary>
        /// Pushes the dynamic bodies within radius away from pos, up to maxForce, and returns each
        /// pushed fixture with the impulse it got.
        /// </summary>
        public Dictionary<Fixture, List<Vector2>> Activate(Vector2 pos, float radius, float maxForce)
        {
            aether.EnabledOnCategories = (AetherCategory)FilterData.EnabledOnCategories;
            aether.DisabledOnCategories = (AetherCategory)FilterData.DisabledOnCategories;
            var result = new Dictionary<Fixture, List<Vector2>>();
            foreach (var hit in aether.Activate(pos, radius, maxForce))
                result.Add((Fixture)hit.Key.Tag, new List<Vector2> { hit.Value });
            return result;
        }
    }
}
