/*
 * Marker prop for the player's start position: a 2x2 rectangle fixture created in the current
 * scene's World at the given position, drawn with a stair sprite. It has no collision category and
 * is not solid to ray projectiles. Activating it shows a message box, and player collisions return
 * false.
 */
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using GameStateManagement;
using Core;

namespace ZomLib.Level.Props
{
    /// <summary>
    /// A prop that marks where the player spawns.
    /// </summary>
    public class SpawnPoint : Prop
    {
        private static float SIZE = 2;

        public SpawnPoint(Vector2 position) : base(FixtureFactory.CreateRectangle(Core.Singleton<SceneManager>.Instance.CurrentScene.World, SIZE, SIZE, 1f, position))
        {
            renderDimensions = new Vector2(SIZE);
            spriteSheetIndexName = "stair_up_64_64";
            Name = "Spawn Point";
            SolidToRayProjectiles = false;

            // Replaces the Cat1 category set by the Prop constructor.
            fixture.CollisionFilter.CollisionCategories = Category.None;

            // A very low sort value; the SortValue ordering itself lies outside this code.
            SortValue = -15000f;
        }

        public override void Activate(Player player)
        {
            ScreenManager.Instance.AddScreen(new MessageBoxScreen("This is the spawn point"));
        }

        /// <summary>
        /// Do not deactivate on player collision.
        /// </summary>
        public override bool OnPlayerCollision(Player player)
        {
            return false;
        }
    }
}
