/*
 * Draws a zoomable minimap that follows the player, built from render targets sized to the map's
 * aspect ratio. LoadContent creates those targets and the effects that map world coordinates onto
 * them. DrawMinimapRTs then renders the static floor and silhouettes, resets the explored-area
 * shroud and creates the sprite batch the other draw methods reuse, so it must run before them.
 * DrawUpdatedShroud adds the player's current light area to the shroud, DrawRenderTarget
 * composites everything into finalRT, and Draw shows a player-centred window of finalRT.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using HUD;
using Core;
using ZomLib.Render;
using ZomLib.Level.Props;
using Tweaker;

namespace ZomLib.HUD
{
    public class MinimapPanel : HUDContainer
    {
       #region Fields

        //These are the dimensions of the render target for the minimap. The final size of the minimap being
        //displayed on screen is variable.
        protected static readonly int RENDERTARGET_WIDTH = 512;
        protected static readonly int RENDERTARGET_HEIGHT = 512;

        [TweakBool]
        protected static bool DRAW_MINIMAP_SHROUD = true;

        protected RenderTarget2D minimapRT;

        //Shroud presents two challenges. First, because the explored area lives forever
        //it needs its own render target. But, because you cannot render a render target to
        //the same render target, a set of 3 render targets are required to implement this.
        //At any given frame, one will be the front render target, one will be the working
        //render target, and one will be swapped in. 
        //Yuck. See http://www.gamedev.net/reference/articles/article2106.asp
        protected RenderTarget2D shroudRT1;
        protected RenderTarget2D shroudRT2;
        /// <summary>
        /// workingShroudRT is the target being written and drawShroudRT holds the last finished
        /// shroud; SwapShroudRTs exchanges which of shroudRT1 and shroudRT2 each one points to.
        /// </summary>
        protected RenderTarget2D workingShroudRT;
        protected RenderTarget2D drawShroudRT;
        protected AlphaTestEffect alphaFX;
        protected BlendState shroudBlendState;

        //This is the final result from DrawMinimap. It contains the map, roof-shadows, player,
        //and player vision region. Being able to cache this saves us from re-composting every frame.
        protected RenderTarget2D finalRT;

        protected Map map;

        //List of level props the player has ever seen
        protected List<Prop> knownProps;

        //This sprite batch is used for drawing stuffs to the minimap RT and the shroud RT
        protected SpriteBatch minimapSpriteBatch;
        protected BasicEffect effect;
        protected Vector2 textureOrigin;

        //View/projection matrices
        protected Matrix projMatrix;
        /// <summary>
        /// The zoom factor starts at 1.0 and is clamped to the minScale and maxScale range only
        /// when Zoom is called.
        /// </summary>
        protected float scale;
        protected float minScale;
        protected float maxScale;

       #endregion

       #region Properties

        /// <summary>
        /// Draw multiplies its tint by Alpha, so 0 hides the minimap and 1 draws it fully.
        /// </summary>
        public float Alpha { get; set; }
        /// <summary>
        /// It is raised at load and by the minimap target's ContentLost event; this class only ever
        /// sets it to true.
        /// </summary>
        public bool ContentLost { get; set; }
        
       #endregion

       #region Constructors

        public MinimapPanel(Vector2 size, Map map)
            : base(size)
        {
            this.map = map;
            this.scale = 1.0f;
            knownProps = new List<Prop>();
        }

       #endregion
       
       #region Methods

        public void LoadContent(ContentManager content)
        {
            Print("LoadContent");

            int minimapRTWidth = RENDERTARGET_WIDTH;
            int minimapRTHeight = RENDERTARGET_HEIGHT;

            //Rectangular-shaped maps
            if (map.TotalMapHeight > map.TotalMapWidth)
            {
                // A taller-than-wide map keeps full height and shrinks the width: a 1000 by 2000
                // map gives 1000/2000*512 = 256 by 512. A square map stays at 512 by 512.
                minimapRTWidth = (int)((float)map.TotalMapWidth / map.TotalMapHeight * RENDERTARGET_WIDTH);
            }
            else if (map.TotalMapWidth > map.TotalMapHeight)
            {
                minimapRTHeight = (int)((float)map.TotalMapHeight / map.TotalMapWidth * RENDERTARGET_HEIGHT);
            }

            minimapRT = new RenderTarget2D(RenderManager.Instance.GraphicsDevice,
                minimapRTWidth, minimapRTHeight);
            shroudRT1 = new RenderTarget2D(RenderManager.Instance.GraphicsDevice,
                minimapRTWidth, minimapRTHeight);
            shroudRT2 = new RenderTarget2D(RenderManager.Instance.GraphicsDevice,
                minimapRTWidth, minimapRTHeight);
            this.workingShroudRT = shroudRT1;
            this.drawShroudRT = shroudRT2;
            finalRT = new RenderTarget2D(RenderManager.Instance.GraphicsDevice,
                minimapRT.Width, minimapRT.Height);

            minimapRT.ContentLost += new EventHandler<EventArgs>(minimapRT_ContentLost);

            // The orthographic box spans the whole map centred on the origin, with bottom and top
            // swapped so that larger y lands lower in the target.
            projMatrix = Matrix.CreateOrthographicOffCenter(
                -map.TotalMapWidth / 2.0f, map.TotalMapWidth / 2.0f,
                map.TotalMapHeight / 2.0f, -map.TotalMapHeight / 2.0f, //Reversing the y-axis
                0.0f, 1.0f);

            effect = new BasicEffect(RenderManager.Instance.GraphicsDevice);
            this.effect.Projection = projMatrix;
            this.effect.World = Matrix.Identity;
            this.effect.TextureEnabled = true;
            this.effect.VertexColorEnabled = true;
            // Shifting by half the map less half a cell puts world x = -CellWidth/2 at the left
            // edge and TotalMapWidth - CellWidth/2 at the right; y works the same way.
            var viewTranslationX = -(map.TotalMapWidth - map.CellWidth) / 2.0f;
            var viewTranslationY = -(map.TotalMapHeight - map.CellHeight) / 2.0f;
            effect.View = Matrix.CreateTranslation(viewTranslationX, viewTranslationY, 0.0f);

            alphaFX = new AlphaTestEffect(RenderManager.Instance.GraphicsDevice);
            // With Greater and a reference of 0, fully transparent texels are dropped, so under an
            // opaque blend only the visible part of a light sprite overwrites the shroud. It
            // copies effect.View, so it must be set up after it.
            alphaFX.AlphaFunction = CompareFunction.Greater;
            alphaFX.VertexColorEnabled = true;
            alphaFX.DiffuseColor = Color.White.ToVector3();
            alphaFX.ReferenceAlpha = 0;
            alphaFX.World = Matrix.Identity;
            alphaFX.View = effect.View;
            alphaFX.Projection = projMatrix;

            //Multiply the map by the shroud on final.
            shroudBlendState = new BlendState()
            {
                ColorSourceBlend = Blend.Zero,
                ColorDestinationBlend = Blend.SourceColor,
                ColorBlendFunction = BlendFunction.Add,

                AlphaSourceBlend = Blend.Zero,
                AlphaDestinationBlend = Blend.One
            };

            textureOrigin = new Vector2(minimapRT.Width / 2, minimapRT.Height / 2);
            // minScale is the zoom at which the whole target just fits the panel: a 256 by 256
            // panel over a 512 by 256 target gives min(0.5, 1.0) = 0.5.
            minScale = Math.Min(Size.X / minimapRT.Width, Size.Y / minimapRT.Height);
            maxScale = 1.5f;

            this.ContentLost = true;
        }

        /// <summary>
        /// It creates minimapSpriteBatch, which DrawUpdatedShroud and DrawRenderTarget use without
        /// a null check, so it must run before either of them.
        /// </summary>
        public void DrawMinimapRTs()
        {
            Print("DrawMinimapRTs");

            Core.Singleton<SceneManager>.Instance.CurrentScene.UpdateVisibleEntitiesForMinimap();

            var mapObjects = Core.Singleton<SceneManager>.Instance.CurrentScene.VisibleStaticMapObjects;

            //Draw static minimap rt
            Core.Singleton<RenderManager>.Instance.GraphicsDevice.SetRenderTarget(minimapRT);
            Core.Singleton<RenderManager>.Instance.GraphicsDevice.Clear(Color.Black);

            if (minimapSpriteBatch != null)
                minimapSpriteBatch.Dispose();
            minimapSpriteBatch = new SpriteBatch(Core.Singleton<RenderManager>.Instance.GraphicsDevice);

            minimapSpriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, effect);
            
            GameTime gameTime = new GameTime();
            // Floor tiles go first, then silhouettes of the IShadowCaster objects on top; other
            // static objects are skipped.
            map.DrawFloorTilesForMinimap(gameTime, minimapSpriteBatch);

            //Draw static tiles
            foreach (var entity in mapObjects)
            {
                //Draw level tiles
                if (entity is IShadowCaster)
                {
                    ((IShadowCaster)entity).DrawSilhouetteForMinimap(gameTime, minimapSpriteBatch);
                }
            }

            minimapSpriteBatch.End();
            
            Core.Singleton<RenderManager>.Instance.GraphicsDevice.SetRenderTarget(null);

            //Wipe out shroud
            Core.Singleton<RenderManager>.Instance.GraphicsDevice.SetRenderTarget(workingShroudRT);
            // Clearing the working target to black and then swapping leaves drawShroudRT all
            // black, so the explored area starts over whenever this method runs.
            Core.Singleton<RenderManager>.Instance.GraphicsDevice.Clear(Color.Black);
            Core.Singleton<RenderManager>.Instance.GraphicsDevice.SetRenderTarget(null);
            SwapShroudRTs();

            Print("DrawMinimapRTs complete");
        }

        private void minimapRT_ContentLost(object sender, EventArgs e)
        {
            Print("ContentLost");
            ContentLost = true;
        }

        protected void SwapShroudRTs()
        {
            //Swap shroud buffers (ughhhh)
            RenderTarget2D temp = workingShroudRT;
            workingShroudRT = drawShroudRT;
            drawShroudRT = temp;
        }

        public void Zoom(float amount)
        {
            scale = MathHelper.Clamp(scale + amount, minScale, maxScale);
        }

        /// <summary>
        /// The last shroud is copied into the working target, the current light area is drawn over
        /// it, and the swap makes that result the new drawShroudRT. Each call starts from the
        /// previous result, so lit areas build up until DrawMinimapRTs clears them.
        /// </summary>
        public void DrawUpdatedShroud()
        {
            Core.Singleton<RenderManager>.Instance.GraphicsDevice.SetRenderTarget(workingShroudRT);

            // The opaque copy reproduces the previous shroud exactly, alpha included, instead of
            // blending it with the working target's old contents.
            minimapSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque);
            minimapSpriteBatch.Draw(drawShroudRT, Vector2.Zero, Color.White);
            minimapSpriteBatch.End();

            minimapSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, null, null, null, alphaFX);
            //Draw light area to shroud
            var playerPosition = Core.Singleton<SceneManager>.Instance.CurrentScene.Player.Position;

            //Player flashlight/luminosity light areas
            if (Core.Singleton<SceneManager>.Instance.CurrentScene.NightMode)
            {
                DrawLightAreaNightMode(playerPosition);
            }
            else
            {
                DrawLightAreaNormal(playerPosition);
            }

            minimapSpriteBatch.End();

            Core.Singleton<RenderManager>.Instance.GraphicsDevice.SetRenderTarget(null);

            SwapShroudRTs();
        }

        /// <summary>
        /// The scale ties the light texture to the 512-pixel target width, so a 2048-wide texture
        /// gives 512 / 2048 / 10 = 0.025. The texture's pixel (1024, 1024) is placed at the
        /// player's world position.
        /// </summary>
        protected void DrawLightAreaNormal(Vector2 position)
        {
            //Player luminosity light area
            var scale = (float)RENDERTARGET_WIDTH / (float)Core.Singleton<SceneManager>.Instance.CurrentScene.PlayerLightAreaRT.Width / 10.0f;
            minimapSpriteBatch.Draw(Core.Singleton<SceneManager>.Instance.CurrentScene.PlayerLightAreaRT, position, null, Color.White, 0.0f, new Vector2(1024.0f), scale, SpriteEffects.None, 0.0f);
        }

        /// <summary>
        /// The flashlight area is the only light drawn here. Its source is the top-left 90% of the
        /// texture on each axis, pivoted at half the texture width on both axes.
        /// </summary>
        protected void DrawLightAreaNightMode(Vector2 position)
        {
            var luminosityScale = (float)RENDERTARGET_WIDTH / (float)Core.Singleton<SceneManager>.Instance.CurrentScene.PlayerLightAreaRT.Width / 40.0f;
            var flashlightScale = (float)RENDERTARGET_WIDTH / (float)Core.Singleton<SceneManager>.Instance.CurrentScene.FlashlightLightAreaRT.Width / 10.0f;
            minimapSpriteBatch.Draw(Core.Singleton<SceneManager>.Instance.CurrentScene.FlashlightLightAreaRT, position, new Rectangle(0, 0, (int)(Core.Singleton<SceneManager>.Instance.CurrentScene.FlashlightLightAreaRT.Width * 0.9f), (int)(Core.Singleton<SceneManager>.Instance.CurrentScene.FlashlightLightAreaRT.Height * 0.9f)), Color.White, 0.0f, new Vector2(Core.Singleton<SceneManager>.Instance.CurrentScene.FlashlightLightAreaRT.Width / 2), flashlightScale, SpriteEffects.None, 0.0f);
        }

        /// <summary>
        /// At scale 1.0, a 256 by 256 panel over a 512 by 512 target takes a 256 by 256 source
        /// window; at minScale the whole target fits. Clamping the corner keeps the window inside
        /// the target, so near an edge the player drifts off centre.
        /// </summary>
        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            var playerPosition = Core.Singleton<SceneManager>.Instance.CurrentScene.Player.Position;
            var playerMinimapPosition = WorldPositionToMinimapPosition(playerPosition);

            var sourceWidth = (int)(Math.Min(finalRT.Width, Size.X / scale));
            var sourceHeight = (int)(Math.Min(finalRT.Height, Size.Y / scale));
            var x = (int)MathHelper.Clamp(playerMinimapPosition.X - sourceWidth / 2,
                0, finalRT.Width - sourceWidth);
            var y = (int)MathHelper.Clamp(playerMinimapPosition.Y - sourceHeight / 2,
                0, finalRT.Height - sourceHeight);
            var rectangle = new Rectangle(x, y, sourceWidth, sourceHeight);

            // The window is drawn around the panel centre and scaled, so it spans at most the
            // panel's Size.
            spriteBatch.Draw(finalRT, Position + new Vector2(Size.X / 2, Size.Y / 2), rectangle, Color.White * Alpha, 0.0f, new Vector2(rectangle.Width / 2, rectangle.Height / 2), new Vector2(scale), SpriteEffects.None, 0.0f);

            base.Draw(gameTime, spriteBatch);
        }

        /// <summary>
        /// finalRT is rebuilt on each call: the static map, then the shroud if enabled, then prop
        /// and player icons in world coordinates through effect. Draw shows whatever the last call
        /// left.
        /// </summary>
        public void DrawRenderTarget(GameTime gameTime, SpriteBatch spriteBatch)
        {
            Core.Singleton<RenderManager>.Instance.GraphicsDevice.SetRenderTarget(finalRT);

            minimapSpriteBatch.Begin();
            minimapSpriteBatch.Draw(minimapRT, Vector2.Zero, Color.White);
            minimapSpriteBatch.End();

            if (DRAW_MINIMAP_SHROUD)
            {
                // Each result colour is the map colour times the shroud colour, so unexplored
                // (black) areas are hidden and lit (white) areas show the map.
                minimapSpriteBatch.Begin(SpriteSortMode.Deferred, shroudBlendState);
                minimapSpriteBatch.Draw(drawShroudRT, Vector2.Zero, Color.White);
                minimapSpriteBatch.End();
            }

            minimapSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, effect);
            DrawKnownProps(gameTime, minimapSpriteBatch);
            Core.Singleton<SceneManager>.Instance.CurrentScene.Player.DrawMinimapIcon(gameTime, minimapSpriteBatch);
            minimapSpriteBatch.End();
        }

        private void DrawKnownProps(GameTime gameTime, SpriteBatch spriteBatch)
        {
            foreach (var prop in Core.Singleton<SceneManager>.Instance.CurrentScene.KnownProps)
            {
                prop.DrawMinimapIcon(gameTime, spriteBatch);
            }
        }

        /// <summary>
        /// World coordinates are offset by half a cell and then scaled to target pixels: on a
        /// 2000-wide map with a 512-wide target and 64-wide cells, x = 1000 gives
        /// 1032/2000*512 = 264.192.
        /// </summary>
        protected Vector2 WorldPositionToMinimapPosition(Vector2 worldPos)
        {
            return new Vector2((worldPos.X + map.CellWidth / 2.0f)  / map.TotalMapWidth   * minimapRT.Width,
                               (worldPos.Y + map.CellHeight / 2.0f) / map.TotalMapHeight  * minimapRT.Height);
        }

        public void Print(String msg)
        {
        }
      #endregion

    }
}
