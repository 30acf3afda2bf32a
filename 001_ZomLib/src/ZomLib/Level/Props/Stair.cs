/*
 * A floor prop that asks the scene manager to load the next or previous floor when the player
 * activates it, then plays a stair sound. Its square fixture has no collision category, and both
 * collision handlers return false, so it neither blocks movement nor stops ray projectiles.
 * LoadContent picks the sprite and minimap icon by direction before the base class loads content.
 * DrawMinimapIcon tints the icon orange for down stairs and green for up stairs.
 */
using System;
using Core;
using ZomLib;
using ZomLib.Audio;

namespace ZomLib.Level.Props
{
    public class Stair : Prop
    {
        protected static readonly float STAIR_SIZE = 4f;

        /// <summary>
        /// Read only when an up stair is constructed, to set its Activatable flag; changing it
        /// later does not affect stairs already built.
        /// </summary>
        protected static bool ALLOW_PLAYER_TO_GO_BACK_UP = false;

        public enum StairType
        {
            Up,
            Down,
        }

        public StairType stairType;

        /// <param name="position">In world units</param>
        public Stair(Microsoft.Xna.Framework.Vector2 position,
            StairType stairType) :
            base(FarseerPhysics.Factories.FixtureFactory.CreateRectangle(
            Singleton<SceneManager>.Instance.CurrentScene.World, STAIR_SIZE, STAIR_SIZE, 1.0f, position))
        {
            // The fixture was created on the current scene's world, so a scene must be loaded
            // before a stair is built; STAIR_SIZE sets both the fixture and the render size.
            this.stairType = stairType;
            this.renderDimensions = new Microsoft.Xna.Framework.Vector2(STAIR_SIZE);
            // LoadContent replaces this name for each direction before the base class loads the
            // sprite.
            this.spriteSheetIndexName = "stair_up_64_64";

            switch (stairType)
            {
                // Down stairs keep whatever Activatable value the base class sets; only up stairs
                // take it from the static flag.
                case StairType.Down :
                    Name = "Go down";
                    break;
                case StairType.Up :
                    Name = "Go back up";
                    Activatable = ALLOW_PLAYER_TO_GO_BACK_UP;
                    break;
            }

            SolidToRayProjectiles = false;

            fixture.CollisionFilter.CollisionCategories = FarseerPhysics.Dynamics.Category.None;

            SortValue = -15000; //stairs go at the very bottom of the map (because they are supposed to be under the player)
        }

        public override void LoadContent(Microsoft.Xna.Framework.Content.ContentManager content)
        {
            switch (stairType)
            {
                case StairType.Up :
                    spriteSheetIndexName = "stair_up_64_64";
                    MinimapIconName = "stair_up_64_64_icon";
                    break;
                case StairType.Down:
                    spriteSheetIndexName = "stair_down_64_64";
                    MinimapIconName = "stair_down_64_64_icon";
                    break;
            }

            // Called after the names are set, so the base class loads the sprite for the chosen
            // direction.
            base.LoadContent(content);
        }

        public override void Activate(Player player)
        {
            System.Console.Out.WriteLine("Stair {0} activated!", stairType.ToString());

            switch (stairType)
            {
                case StairType.Up :
                    Singleton<SceneManager>.Instance.LoadPreviousFloor();
                    break;
                case StairType.Down :
                    Singleton<SceneManager>.Instance.LoadNextFloor();
                    break;
            }

            // This cue plays after either floor load call, whatever the direction.
            Singleton<AudioManager>.Instance.PlayCue("stairs_down");
        }

        public override bool OnPlayerCollision(Player player)
        {
            return false;
        }

        public override bool OnCollision(FarseerPhysics.Dynamics.Fixture fixtureA, FarseerPhysics.Dynamics.Fixture fixtureB, FarseerPhysics.Dynamics.Contacts.Contact manifold)
        {
            return false;
        }

        public override void DrawMinimapIcon(Microsoft.Xna.Framework.GameTime gameTime, Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch)
        {
            // Drawn at the body position plus the render offset and at four times the prop's
            // scale, on the same depth as entities.
            spriteBatch.Draw(spriteSheet.Texture, fixture.Body.Position + renderOffset,
                spriteSheet.SourceRectangle(MinimapIconName), stairType == StairType.Down ? Microsoft.Xna.Framework.Color.Orange : Microsoft.Xna.Framework.Color.Green, fixture.Body.Rotation,
            textureOrigin, scale * 4f, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, ENTITY_DEPTH);
        }
    }
}
