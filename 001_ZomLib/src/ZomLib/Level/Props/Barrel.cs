/*
 * Makes a destructible barrel that explodes when destroyed: it runs the base destruction and then
 * sets off an explosion at its position, credited to the weapon user who destroyed it.
 */
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using ZomLib.Weapons;
using ZomLib.Level.Props;
using FarseerPhysics.Factories;
using FarseerPhysics;
using Microsoft.Xna.Framework.Graphics;

namespace ZomLib.Level.Props {
    public class Barrel : DestructibleProp {
        private static readonly float EXPLOSION_RADIUS = 7.5f;
        private static readonly float MAX_EXPLOSION_FORCE = 500f;

        protected Explosion explosion;

        private static float BARREL_RENDER_SIZE = 1.75f;
        private static float BARREL_PHYSICS_SIZE = 1.25f;

        private static int DEFAULT_HEALTH = 7;
        private static float BARREL_DENSITY = 500;

        public Barrel(Vector2 position) : this(position, new Vector2(BARREL_PHYSICS_SIZE), new Vector2(BARREL_RENDER_SIZE)) { }

        public Barrel(Vector2 position, Vector2 physicsSize, Vector2 renderSize) : base(position, physicsSize, renderSize, BARREL_DENSITY) {
            spriteSheetIndexName = "barrel";

            explosion = new Explosion();
            explosion.Initialize();

            Name = "Explosive Barrel";
            this.health = DEFAULT_HEALTH;

            this.destructionCueName = "metal_hit";
        }

        /// <summary>
        /// Left empty, so interacting with a barrel does nothing and only destruction sets it off.
        /// </summary>
        public override void Activate(Player player) { }

        protected override void Destroy(IWeaponUser weaponOwner) {
            base.Destroy(weaponOwner);

            // Damage is fixed at 50 on every floor, unlike the floor-scaled chest trap.
            explosion.CreateExplosion(weaponOwner, Fixture.Body.Position, 3.0f, EXPLOSION_RADIUS, MAX_EXPLOSION_FORCE, 50);
        }
    }
}
