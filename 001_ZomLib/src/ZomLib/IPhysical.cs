/*
 * An object behind a fixture's UserData that can be hit by a ray shot or touched by the player.
 * PhysicsObject and DamageCircle implement it.
 */
using ZomLib.Weapons;

namespace ZomLib
{
    public interface IPhysical
    {
        void OnRayCollision(RayCollisionData data, IWeaponUser weaponOwner);

        /// <summary>
        /// Return false if the collision with the player should not resolve.
        /// </summary>
        bool OnPlayerCollision(Player player);
    }
}
