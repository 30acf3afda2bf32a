/*
 * Something that blocks light. Scene draws its silhouette into each light area and into the
 * shadow-caster target; the minimap draws it as a map outline.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ZomLib.Render
{
    public interface IShadowCaster
    {
        void DrawSilhouette(GameTime gameTime, SpriteBatch spriteBatch);
        void DrawSilhouetteColor(GameTime gameTime, SpriteBatch spriteBatch, bool isFogOfWar);
        void DrawSilhouetteForMinimap(GameTime gameTime, SpriteBatch spriteBatch);
    }
}
