/*
 * A floor tile object. It keeps a fixture for position and drawing but takes part in no physics
 * collisions, doesn't block rays and plays no hit sound. It is drawn without a shadow on its own
 * depth layer, and it still shows in fog of war.
 */
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ZomLib.Audio;
using Microsoft.Xna.Framework.Audio;
using ZomLib.Weapons;

namespace ZomLib.Level
{
    /// <summary>
    /// Simple object that the player can walk over, but impacts and ray collisions pass through
    /// </summary>
    public class FloorMapObject : PhysicsObject
    {
        public FloorMapObject(Fixture fixture, float width, float height) : base(fixture)
        {
            renderDimensions = new Vector2(width, height);

            //disable physics collision so enemies can pass over it
            fixture.CollisionFilter.CollisionCategories = Category.None;
            // Clearing both the category and the CollidesWith mask means the tile neither hits
            // anything nor is hit from either side.
            fixture.CollisionFilter.CollidesWith = Category.None;

            spriteSheetIndexName = "floor_tile_2";

            SolidToRayProjectiles = false;

            // -0.01 puts floor tiles on a different layer from the base depth of -0.5.
            ENTITY_DEPTH = -0.01f;
            ShouldDrawShadow = false;
            ShouldDrawInFogOfWar = true;

            // The smallest int value, so any ascending order by SortValue puts floor tiles first.
            SortValue = int.MinValue;
        }

        public override void OnRayCollision(RayCollisionData data, IWeaponUser weaponOwner)
        {
            //dont play no fucking bitch ass sound waves it just encourages cheating
        }
    }
}
