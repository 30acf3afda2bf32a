/*
 * Defines a wooden breakable prop with 7 health. Once destroyed it drops loot from its
 * TreasureClass at the body's position and stays in place as a wreck. Player collisions are passed
 * to the base prop only while the crate is intact. Activate does nothing, so the player cannot
 * interact with the crate directly.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Collision;
using Core;
using ZomLib.Audio;
using ZomLib;
using FarseerPhysics.Factories;
using ZomLib.Weapons;

namespace ZomLib.Level.Props
{
    public class Crate : DestructibleProp
    {
        private static float RENDER_SIZE = 1.75f;
        private static float PHYSICS_SIZE = 1.25f;
        private static int DEFAULT_HEALTH = 7;
        private static float BARREL_DENSITY = 500f;
        protected static string destroyedTextureName = "crate_corpse";

        /// <summary>
        /// Loot table name passed to LootManager.DropLoot on destruction; whatever the caller sets
        /// here decides the drop.
        /// </summary>
        public string TreasureClass { get; set; }

        /// <summary>
        /// Uses the default sizes, which make the physics body (1.25) smaller than the drawn sprite
        /// (1.75).
        /// </summary>
        public Crate(Vector2 position)
            : this(position, new Vector2(PHYSICS_SIZE),
            new Vector2(RENDER_SIZE))
        {

        }

        public Crate(Vector2 position, Vector2 physicsSize, Vector2 renderSize)
            : base(position, physicsSize, renderSize, BARREL_DENSITY)
        {
            this.spriteSheetIndexName = "crate";
            this.Name = "Crate";
            this.health = DEFAULT_HEALTH;
            this.destructionCueName = "crate_break";
            this.MaterialType = Material.MaterialEnum.Wood;
        }

        public override void Activate(Player player)
        {

        }

        public override bool OnPlayerCollision(Player player)
        {
            // A destroyed crate ignores player contact and returns false instead of running the
            // base handling.
            if (destroyed)
            {
                return false;
            }
            else
            {
                return base.OnPlayerCollision(player);
            }
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch, Color color)
        {
            base.Draw(gameTime, spriteBatch, color);


        }

        protected override void Destroy(IWeaponUser weaponOwner)
        {
            base.Destroy(weaponOwner);
            // Drops loot at the body's current position, using the current scene's shared random
            // source.
            Core.Singleton<SceneManager>.Instance.LootManager.DropLoot(this.fixture.Body.Position, Core.Singleton<SceneManager>.Instance.CurrentScene.Rand, TreasureClass);
            // Switches to the wreck sprite and lets ray projectiles pass through the remains.
            this.spriteSheetIndexName = "crate_corpse";
            this.SolidToRayProjectiles = false;
            this.fixture.Body.Enabled = true;
            // The body stays enabled but both its category and its mask become Cat1 only, so the
            // wreck collides solely with Cat1 fixtures.
            this.fixture.CollisionFilter.CollidesWith = Category.Cat1;
            this.fixture.CollisionFilter.CollisionCategories = Category.Cat1;
        }

    }
}
