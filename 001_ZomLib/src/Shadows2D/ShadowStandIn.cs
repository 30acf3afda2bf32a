/*
 * Stands in for the Shadows2D shadow-map renderer (ShadowmapSize, LightArea, ShadowmapResolver),
 * whose shaders are not served. A light area is a square render target centred on its light; the
 * caller draws shadow casters into it between Begin/EndDrawingShadowCasters. Resolving needs no
 * shader here: it fills the area with white, so every light area comes out fully lit.
 * It lives in ZomLib rather than stubs/ because the resolver takes ZomLib's QuadRenderComponent.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Shadows2D
{
    public enum ShadowmapSize
    {
        Size128 = 128,
        Size256 = 256,
        Size512 = 512,
        Size1024 = 1024,
        Size2048 = 2048
    }

    public class LightArea
    {
        private GraphicsDevice graphicsDevice;

        public Vector2 LightPosition { get; set; }
        public Vector2 LightAreaSize { get; private set; }
        public RenderTarget2D RenderTarget { get; private set; }

        public LightArea(GraphicsDevice graphicsDevice, ShadowmapSize size)
        {
            this.graphicsDevice = graphicsDevice;
            int pixels = (int)size;
            RenderTarget = new RenderTarget2D(graphicsDevice, pixels, pixels);
            LightAreaSize = new Vector2(pixels);
        }

        public void BeginDrawingShadowCasters(bool clear)
        {
            graphicsDevice.SetRenderTarget(RenderTarget);
            if (clear)
                graphicsDevice.Clear(Color.Transparent);
        }

        public void EndDrawingShadowCasters()
        {
            graphicsDevice.SetRenderTarget(null);
        }
    }

    public class ShadowmapResolver
    {
        private GraphicsDevice graphicsDevice;

        public ShadowmapResolver(GraphicsDevice graphicsDevice, QuadRenderComponent quadRender, ShadowmapSize maxShadowmapSize, ShadowmapSize maxDepthBufferSize)
        {
            this.graphicsDevice = graphicsDevice;
        }

        public void LoadContent(ContentManager content)
        {
        }

        public void ResolveShadows(RenderTarget2D shadowCasters, RenderTarget2D result, Vector2 lightPosition)
        {
            graphicsDevice.SetRenderTarget(result);
            graphicsDevice.Clear(Color.White);
            graphicsDevice.SetRenderTarget(null);
        }
    }
}
