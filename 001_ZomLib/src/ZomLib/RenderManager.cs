/*
 * Owns the off-screen back buffer everything is drawn into. The screens and the HUD lay out in a
 * fixed 1280x720 space, so the target has that size; the game copies it into
 * BackBufferRTRectangle, the largest 16:9 rectangle centred in the window. ScaleVector is the size
 * of one target pixel in window pixels, used to turn mouse positions back into layout space.
 * ApplyNewSettings applies the saved resolution and fullscreen flag to the window.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Core;

namespace ZomLib
{
    public class RenderManager : Singleton<RenderManager>
    {
        /// <summary>
        /// The size of the space the screens and the HUD lay out in.
        /// </summary>
        protected const int LAYOUT_WIDTH = 1280;
        protected const int LAYOUT_HEIGHT = 720;

        protected GraphicsDevice graphicsDevice;

        /// <summary>
        /// Setting the device creates the back buffer target on it.
        /// </summary>
        public GraphicsDevice GraphicsDevice
        {
            get { return graphicsDevice; }
            set
            {
                graphicsDevice = value;
                CreateBackBuffer();
            }
        }

        public GraphicsDeviceManager GraphicsDeviceManager { get; set; }

        public RenderTarget2D BackBufferRT { get; protected set; }

        public int BackBufferWidth
        {
            get { return BackBufferRT.Width; }
        }

        public int BackBufferHeight
        {
            get { return BackBufferRT.Height; }
        }

        /// <summary>
        /// Where the target is drawn in the window: scaled to fit, keeping its aspect, centred.
        /// </summary>
        public Rectangle BackBufferRTRectangle
        {
            get
            {
                Point window = GetCurrentResolution();
                float scale = System.Math.Min((float)window.X / BackBufferWidth, (float)window.Y / BackBufferHeight);
                int width = (int)(BackBufferWidth * scale);
                int height = (int)(BackBufferHeight * scale);
                return new Rectangle((window.X - width) / 2, (window.Y - height) / 2, width, height);
            }
        }

        /// <summary>
        /// Window pixels per target pixel on each axis.
        /// </summary>
        public Vector2 ScaleVector
        {
            get
            {
                Rectangle rect = BackBufferRTRectangle;
                return new Vector2((float)rect.Width / BackBufferWidth, (float)rect.Height / BackBufferHeight);
            }
        }

        /// <summary>
        /// Maps the layout space onto the target.
        /// </summary>
        public Matrix ScaleMatrix
        {
            get { return Matrix.CreateScale((float)BackBufferWidth / LAYOUT_WIDTH, (float)BackBufferHeight / LAYOUT_HEIGHT, 1f); }
        }

        public bool IsHiDef
        {
            get { return graphicsDevice.GraphicsProfile == GraphicsProfile.HiDef; }
        }

        protected void CreateBackBuffer()
        {
            if (BackBufferRT != null)
            {
                BackBufferRT.Dispose();
            }
            // The scene masks with the stencil while drawing here, and screens draw on top of it
            // after other targets were bound, so it needs a stencil and must keep its contents.
            BackBufferRT = new RenderTarget2D(graphicsDevice, LAYOUT_WIDTH, LAYOUT_HEIGHT, false,
                                              SurfaceFormat.Color, DepthFormat.Depth24Stencil8, 0,
                                              RenderTargetUsage.PreserveContents);
        }

        /// <summary>
        /// The window's back buffer size.
        /// </summary>
        public Point GetCurrentResolution()
        {
            PresentationParameters pp = graphicsDevice.PresentationParameters;
            return new Point(pp.BackBufferWidth, pp.BackBufferHeight);
        }

        /// <summary>
        /// The adapter's display mode sizes, smallest first, always including the current one.
        /// </summary>
        public List<Point> GetSupportedResolutionsList()
        {
            List<Point> resolutions = graphicsDevice.Adapter.SupportedDisplayModes
                .Select(mode => new Point(mode.Width, mode.Height))
                .ToList();
            resolutions.Add(GetCurrentResolution());
            return resolutions.Distinct().OrderBy(p => p.X).ThenBy(p => p.Y).ToList();
        }

        /// <summary>
        /// Applies the saved resolution and fullscreen flag, then makes the target again on the
        /// device the manager now holds.
        /// </summary>
        public void ApplyNewSettings()
        {
            UserSettings settings = SaveManager.Instance.UserSettings;
            GraphicsDeviceManager.PreferredBackBufferWidth = settings.Resolution.X;
            GraphicsDeviceManager.PreferredBackBufferHeight = settings.Resolution.Y;
            GraphicsDeviceManager.IsFullScreen = settings.FullScreen;
            GraphicsDeviceManager.ApplyChanges();
            GraphicsDevice = GraphicsDeviceManager.GraphicsDevice;
        }
    }
}
