/*
 * Draws one quad that spans -1 to 1 in x and y. LoadContent puts its four vertices and six indices
 * into GPU buffers, and Render binds those buffers and draws them as two triangles. LoadContent
 * must run before Render, because Render uses the buffers it creates.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using ZomLib;

namespace Shadows2D
{
    public class QuadRenderComponent
    {
        VertexPositionTexture[] verts;
        short[] ib;

        GraphicsDevice graphicsDevice;
        VertexBuffer vertexBuffer;
        IndexBuffer indexBuffer;

        public QuadRenderComponent()
        {
            graphicsDevice = ZomLib.RenderManager.Instance.GraphicsDevice;
        }

        public void LoadContent(ContentManager content)
        {
            // Texture v is 0 at y = 1, so the top of the quad shows the top row of the texture.
            verts = new VertexPositionTexture[]
            {
				new VertexPositionTexture(new Vector3(1, -1, 0f), new Vector2(1, 1)),
                new VertexPositionTexture(new Vector3(-1, -1, 0f), new Vector2(0, 1)),
				new VertexPositionTexture(new Vector3(-1, 1, 0f), new Vector2(0, 0)),  
                new VertexPositionTexture(new Vector3(1, 1, 0f), new Vector2(1, 0)),
            };

            // Two triangles, (0,1,2) and (2,3,0), that share vertices 0 and 2.
            ib = new short[] { 0, 1, 2, 2, 3, 0 };

            vertexBuffer = new VertexBuffer(graphicsDevice, VertexPositionTexture.VertexDeclaration, verts.Length, BufferUsage.WriteOnly);
            vertexBuffer.SetData(verts);

            // Initialize the index buffer, allowing us to reuse common vertices.
            indexBuffer = new IndexBuffer(graphicsDevice, typeof(short), ib.Length, BufferUsage.WriteOnly);
            indexBuffer.SetData(ib);
        }

        public void Render(Vector2 v1, Vector2 v2)
        {
            // Render sets no effect or render state, so whatever the caller applied beforehand is
            // used.
            graphicsDevice.Indices = indexBuffer;
            graphicsDevice.SetVertexBuffer(vertexBuffer);

            // With 6 indices, ib.Length/3 gives 2 primitives.
            graphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, verts.Length, 0, ib.Length/3);
        }
    }
}
