/*
 * Holds one bullet tracer's endpoints, lifetime and sprite choice, and draws it as a thin sprite
 * stretched from Origin along Direction. The length comes from the distance between Origin and
 * Destination, and the thickness is fixed at 0.2 units.
 */
using System;
using Core;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace ZomLib
{
    public class RayProjectile
    {
        protected static string[] TRACER_SPRITES = new string[]{
            "tracer",
            "tracer2",
            "tracer3",
            "tracer4"
        };
        /// <summary>
        /// Valid TextureIndex values run from 0 to NUM_SPRITES - 1.
        /// </summary>
        public static int NUM_SPRITES = TRACER_SPRITES.Length;
        /// <summary>
        /// The pivot sits at the sprite's left edge, 4 texels down, so the tracer starts at Origin
        /// and rotates about it.
        /// </summary>
        protected static Vector2 TRACER_TEXTURE_ORIGIN = new Vector2(0, 4);
        public Vector2 Direction;
        public Vector2 Origin;
        public Vector2 Destination;
        public Color Color;
        public float TimeToLive;
        public int TextureIndex;

        internal void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            var sourceRect = Singleton<SceneManager>.Instance.CurrentScene.AssetManager.SpriteSheet
                .SourceRectangle(TRACER_SPRITES[TextureIndex]);
            var angle = (float)Math.Atan2(Direction.Y, Direction.X);
            var scale = (Destination - Origin).Length();
            // Example: a 10-unit tracer with a 64-wide source gives an x scale of 10/64, about
            // 0.156.
            var lineScale = new Vector2(scale / sourceRect.Width, 0.2f / sourceRect.Height); //make the line 0.2 units thick

            // Yellow is scaled by 0.85 plus the remaining life, so the tracer fades toward 85% as
            // TimeToLive reaches zero; factors above 1 are clamped to full yellow.
            spriteBatch.Draw(Singleton<SceneManager>.Instance.CurrentScene.AssetManager.SpriteSheet.Texture, Origin, sourceRect,
                Color.Yellow * (0.85f + TimeToLive), angle, 
                TRACER_TEXTURE_ORIGIN, lineScale,
                SpriteEffects.None, -0.5f); //this needs to be drawn after fog is rendered, therefore the depth is less than 0
        }
    }
}
