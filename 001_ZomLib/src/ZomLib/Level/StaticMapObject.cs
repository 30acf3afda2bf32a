/*
 * Represents a fixed wall piece in the physics world that throws debris when shot and draws itself
 * as a solid silhouette for shadow, minimap and fog-of-war passes. The constructor sets the
 * collision category, material and shadow and fog flags once, so every wall shares them. Ray hits
 * add debris through the current scene's effects manager and then fall through to the base physics
 * handling. The three draw methods share the body's position and rotation, the origin and the
 * scale, and differ only in which sprite frame and tint they use.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using FarseerPhysics.Dynamics;
using ZomLib.Weapons;
using ZomLib.Render;
using Core;

namespace ZomLib.Level
{
    public class StaticMapObject : PhysicsObject, IShadowCaster
    {
        #region Construction and initialization

        public StaticMapObject(Fixture fixture, float width, float height,
            WallType wallType)
            : base(fixture)
        {
            this.renderDimensions = new Vector2(width, height);
            
            fixture.CollisionFilter.CollisionCategories = Category.Cat1;

            this.wallType = wallType;

            this.MaterialType = Material.MaterialEnum.Stone;

            this.ShouldDrawShadow = false;
            this.ShouldDrawInFogOfWar = true;
        }
        #endregion

        #region RayCollision handling
        public override void OnRayCollision(RayCollisionData data, IWeaponUser weaponOwner)
        {
            // Add some particles
            SceneManager.Instance.CurrentScene.EffectsManager.AddDebris(
                data.HitPoint,
                data.Normal
                );

            // The base handling still runs after the debris is added, so whatever PhysicsObject
            // does on a hit also applies to walls.
            base.OnRayCollision(data, weaponOwner);
        }
        #endregion

        #region Rendering methods

        public string SilhouetteSpriteIndexName { get; set; }

        public void DrawSilhouette(GameTime gameTime, SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(spriteSheet.Texture,
                fixture.Body.Position,
                spriteSheet.SourceRectangle(SilhouetteSpriteIndexName),
                Color.Black,
                fixture.Body.Rotation,
                textureOrigin,
                scale,
                SpriteEffects.None,
                0);
        }

        public void DrawSilhouetteForMinimap(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Uses the regular sprite frame named by SpriteSheetIndexName rather than
            // SilhouetteSpriteIndexName, tinted solid black.
            spriteBatch.Draw(spriteSheet.Texture,
                fixture.Body.Position,
                spriteSheet.SourceRectangle(SpriteSheetIndexName),
                Color.Black,
                fixture.Body.Rotation,
                textureOrigin,
                scale,
                SpriteEffects.None,
                0);
        }

        public void DrawSilhouetteColor(GameTime gameTime, SpriteBatch spriteBatch, bool isFogOfWar)
        {
            Color tint = isFogOfWar ? Color.Gray : Color.White;
            // Walls never seen are skipped; seen ones are drawn gray under fog of war and untinted
            // otherwise.
            if (this.HasBeenSeen)
            {
                spriteBatch.Draw(spriteSheet.Texture,
                    fixture.Body.Position,
                    spriteSheet.SourceRectangle(SilhouetteSpriteIndexName),
                    tint,
                    fixture.Body.Rotation,
                    textureOrigin,
                    scale,
                    SpriteEffects.None,
                    0);
            }
        }
        #endregion

        #region Types

        public enum WallType
        {
            HorizontalWall, VerticalWall,
            CornerNE, CornerNW, CornerSE, CornerSW,
            FullBlock,
        }
        #endregion

        #region Member data
        protected WallType wallType;
        #endregion
    }
}
