/*
 * How damage was dealt; flags, so a type can be tested with &.
 */
using System;

namespace ZomLib
{
    [Flags]
    public enum DamageType
    {
        Melee = 1,
        Projectile = 2,
        Explosion = 4
    }
}
