/*
 * One hit of a ray shot: the fixture, where and at what fraction of the ray it was hit, the
 * surface normal, and the damage and force the shot carries.
 */
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;

namespace ZomLib
{
    public struct RayCollisionData
    {
        public Fixture HitFixture;
        public Vector2 HitPoint;
        public Vector2 Normal;
        public float Fraction;
        public float ForceScalar;
        public int Damage;
    }
}
