/*
 * A fixture that a projectile or damage circle ignores for a while after hitting it, with the
 * seconds left before it may be hit again.
 */
using FarseerPhysics.Dynamics;

namespace ZomLib
{
    public struct DisabledOnData
    {
        public Fixture Fixture;
        public float Cooldown;
    }
}
