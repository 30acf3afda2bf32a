/*
 * Adds what a top-level panel needs on top of HUDContainer: a link to the HUDManager, an enabled
 * flag, and world-space options. It also declares content loading and per-frame Update and
 * render-target hooks, which do nothing unless overridden.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using ZomLib.HUD;


namespace HUD
{
    /// <summary>
    /// Base class for HUD elements such as status bars and the minimap.
    /// </summary>
    public abstract class HUDComponent : HUDContainer
    {
        protected HUDManager hudManager;

        /// <summary>
        /// Gets or sets whether or not this component is currently enabled.
        /// </summary>
        public bool Enabled { get; set; }
        /// <summary>
        /// Gets or sets whether or not to use the world coordinates for determining its drawn
        /// position and draw layer. If false, the component will be drawn with default offset and
        /// layer rules.
        /// </summary>
        public bool UseWorldSpace { get; set; }

        public bool DrawInWorld { get; set; }

        /// <summary>
        /// The coordinates from which this component was activated.
        /// </summary>
        public Vector2 BasePosition { get; set; }

        /// <summary>
        /// New components start enabled with DrawInWorld off; useWorldSpace comes from the caller.
        /// </summary>
        public HUDComponent(HUDManager hudManager, Vector2 size, bool useWorldSpace)
            : base(size)
        {
            this.Enabled = true;
            this.UseWorldSpace = useWorldSpace;
            this.DrawInWorld = false;
            this.hudManager = hudManager;
        }
        public abstract void LoadContent(ContentManager content);

        public virtual void Update(GameTime gameTime)
        {
        }

        /// <summary>
        /// Separate from Draw and empty here, so only components that override it do render-target
        /// work.
        /// </summary>
        public virtual void DrawRenderTarget(GameTime gameTime, SpriteBatch spriteBatch)
        {
        }
    }
}
