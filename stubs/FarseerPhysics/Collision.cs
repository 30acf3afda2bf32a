/*
 * Stands in for the Farseer physics engine's API, handing the work to Aether.Physics2D.
 * The box World.QueryAABB takes, and the shape a fixture reports its radius through.
 */
using Microsoft.Xna.Framework;
using AetherShape = nkast.Aether.Physics2D.Collision.Shapes.Shape;

namespace FarseerPhysics.Collision
{
    /// <summary>
    /// Exactly two fields, so a local AABB is definitely assigned once both are set.
    /// </summary>
    public struct AABB
    {
        public Vector2 LowerBound;
        public Vector2 UpperBound;
    }
}

namespace FarseerPhysics.Collision.Shapes
{
    public class Shape
    {
        private readonly AetherShape aether;

        internal Shape(AetherShape aether)
        {
            this.aether = aether;
        }

        public float Radius
        {
            get { return aether.Radius; }
            set { aether.Radius = value; }
        }
    }
}
