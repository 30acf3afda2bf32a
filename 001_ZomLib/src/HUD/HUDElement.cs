/*
 * Base for on-screen interface pieces, holding position, size, tint and visibility and exposing
 * them as a rectangle for layout. Draw and Layout do nothing here. Subclasses override them, and
 * containers override SetSize and SetPosition to carry their parts along.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ZomLib.HUD;

namespace HUD
{
    /// <summary>
    /// A base class for all elements that are part of a HUD.
    /// </summary>
    public abstract class HUDElement : ILayoutable
    {
        protected Vector2 size;

        public Vector2 Position;

        public Color Tint;

        /// <summary>
        /// Gets the size of this element.
        /// </summary>
        public Vector2 Size
        {
            get { return size; }
        }

        /// <summary>
        /// Specifies whether or not this HUDElement is currently drawn.
        /// </summary>
        public bool Visible
        {
            get;
            set;
        }

        /// <summary>
        /// Gets a rectangle delineating the bounds of this element.
        /// </summary>
        public Rectangle Bounds
        {
            get
            {
                // Values are truncated to whole pixels: position (10.7, 5.2) with size (100.9, 20)
                // gives a rectangle at (10, 5) of 100 by 20.
                return new Rectangle((int)Position.X, (int)Position.Y, (int)size.X, (int)size.Y);
            }
        }


        /// <summary>
        /// Only size and visibility are set here; Position starts at the zero vector and Tint at
        /// the default Color, which is transparent black, until a caller sets them.
        /// </summary>
        public HUDElement(Vector2 size)
        {
            this.size = size;
            Visible = true;
        }
        
        /// <summary>
        /// Draw this element.
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="spriteBatch"></param>
        public virtual void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
        }

        /// <summary>
        /// Gets the size of this element as a Vector2.
        /// </summary>
        /// <returns></returns>
        public Vector2 GetSize()
        {
            return size;
        }

        /// <summary>
        /// Sets the size of this element.
        /// </summary>
        /// <param name="size"></param>
        public virtual void SetSize(Vector2 size)
        {
            this.size = size;
        }

        /// <summary>
        /// Sets the position of this HUD element.
        /// </summary>
        /// <param name="pos"></param>
        public virtual void SetPosition(Vector2 pos)
        {
            Position = pos;
        }


        /// <summary>
        /// The Layout method is an optional step in preparing HUD elements for presentation to the user.
        /// This method is called after elements are added, structured, or otherwise edited so to allow
        /// for sizes to be recalculated.
        /// </summary>
        public virtual void Layout()
        {
        }
    }
}
