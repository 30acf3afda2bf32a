/*
 * A panel that groups child elements over an optional drop shadow, border and background. Children
 * are kept twice: elements fixes the draw order, and the layout manager receives the constraints
 * and the container's position and size. The three quads are re-sized and re-placed whenever
 * position, size, border thickness or shadow offset change, so they stay aligned whether or not
 * they are shown. Draw paints shadow, border, background, then children in insertion order.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ZomLib.HUD;

namespace HUD
{
    /// <summary>
    /// A HUDElement that can be aggregated with other HUDElements at a fixed size.
    /// </summary>
    public class HUDContainer : HUDElement
    {
        /// <summary>
        /// Receives every child with its constraints and is kept in step with this container's
        /// position and size.
        /// </summary>
        public AbstractLayoutManager layoutManager;
        /// <summary>
        /// Children in insertion order, which is also the order Draw paints them.
        /// </summary>
        protected List<HUDElement> elements;

        protected HUDFilledQuad bgQuad;
        /// <summary>
        /// Extends borderThickness beyond the background on every side.
        /// </summary>
        protected HUDFilledQuad borderQuad;
        protected float borderThickness;
        protected HUDFilledQuad dropShadowQuad;
        protected Vector2 dropShadowOffset;

        /// <summary>
        /// Gets or sets the color of the background area.
        /// </summary>
        public Color BackgroundColor
        {
            get { return bgQuad.Tint; }
            set { bgQuad.Tint = value; }
        }

        /// <summary>
        /// Gets or sets the color of the border area.
        /// </summary>
        public Color BorderColor
        {
            get { return borderQuad.Tint; }
            set { borderQuad.Tint = value; }
        }


        /// <summary>
        /// Gets or sets whether the component will display a border around it.
        /// </summary>
        public bool HasBorder 
        { 
            get; 
            set; 
        }

        /// <summary>
        /// Gets or sets the thickness of the border.
        /// </summary>
        public float BorderThickness 
        {
            get
            {
                return borderThickness;
            }
            set
            {
                borderThickness = value;
                // Thickness 2 around a 100 by 50 background gives a 104 by 54 quad starting 2
                // pixels above and left of Position.
                borderQuad.SetSize(bgQuad.Size + new Vector2(borderThickness * 2));
                borderQuad.SetPosition(Position - new Vector2(borderThickness));
            }
        }

        /// <summary>
        /// Gets or sets whether the component will display a drop shadow behind it.
        /// </summary>
        public bool HasDropShadow 
        { 
            get; 
            set; 
        }
        /// <summary>
        /// Gets or sets the drop shadow offset from the position of the component.
        /// </summary>
        public Vector2 DropShadowOffset
        {
            get { return dropShadowOffset; }
            set
            {
                dropShadowOffset = value;
                // The shadow moves immediately, and SetPosition reapplies the offset on later
                // moves.
                dropShadowQuad.SetPosition(Position + DropShadowOffset);
            }
        }

        public Color DropShadowColor
        {
            get { return dropShadowQuad.Tint; }
            set { dropShadowQuad.Tint = value; }
        }

        public HUDContainer(Vector2 size)
            : this(size, new AlignmentLayoutManager(new Rectangle(0, 0, (int)size.X, (int)size.Y)))
        {
        }

        /// <summary>
        /// Creates a new HUDContainer component with the given size.
        /// </summary>
        /// <param name="size"></param>
        public HUDContainer(Vector2 size, AbstractLayoutManager layoutManager)
            : base(size)
        {
            this.layoutManager = layoutManager;

            elements = new List<HUDElement>();

            bgQuad = new HUDFilledQuad(size);
            BackgroundColor = Color.Transparent;

            dropShadowQuad = new HUDFilledQuad(size);
            DropShadowColor = ColorUtil.DropShadowColor;
            HasDropShadow = false;

            // borderThickness is still 0 here, so the border quad matches the background until
            // BorderThickness is set.
            borderQuad = new HUDFilledQuad(size + new Vector2(BorderThickness * 2));
            BorderColor = ColorUtil.BorderColor;
            HasBorder = false;
        }

        /// <summary>
        /// Adds an entity to this container given its target constraints. The constraints object
        /// passed into this method will vary depending on the layout manager used.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="constraints"></param>
        public void AddElement(HUDElement element, object constraints)
        {
            elements.Add(element);
            // Both collections receive the element: elements drives drawing, and the layout
            // manager gets the constraints.
            layoutManager.AddElement(element, constraints);
        }

        /// <summary>
        /// Adds an element centred, the alignment most of the HUD uses.
        /// </summary>
        public void AddElement(HUDElement element)
        {
            AddElement(element, new AlignmentConstraints { AlignmentType = Alignment.Center });
        }

        /// <summary>
        /// Clears out all of the elements from this container.
        /// </summary>
        public void ClearElements()
        {
            elements.Clear();
            // Clearing both together keeps them holding the same children.
            layoutManager.ClearElements();
        }

        /// <summary>
        /// Overrides the base method so to position all child HUD elements
        /// in addition to this container.
        /// </summary>
        /// <param name="pos"></param>
        public override void SetPosition(Vector2 pos)
        {
            base.SetPosition(pos);
            layoutManager.SetPosition(pos);
            bgQuad.SetPosition(pos);
            dropShadowQuad.SetPosition(pos + DropShadowOffset);
            // Each quad keeps its offset from the new position: the shadow by DropShadowOffset,
            // the border by minus the thickness.
            borderQuad.SetPosition(pos - new Vector2(borderThickness));
        }

        /// <summary>
        /// Sets the size of this element.
        /// </summary>
        /// <param name="size"></param>
        public override void SetSize(Vector2 size)
        {
            base.SetSize(size);            
            layoutManager.SetSize(size);
            bgQuad.SetSize(size);
            dropShadowQuad.SetSize(size);
            // The border again grows by the thickness on both sides of each axis.
            borderQuad.SetSize(size + new Vector2(BorderThickness * 2));
        }

        /// <summary>
        /// Calls the layout method on the layout manager used by this container.
        /// </summary>
        public override void Layout()
        {
            // Only the layout manager arranges; this container's own size is not recomputed here.
            layoutManager.Layout();
        }

        /// <summary>
        /// Draws this container and all elements contained within it.
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="spriteBatch"></param>
        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // A hidden container skips its children too, whatever their own Visible flags.
            if (Visible)
            {
                if (HasDropShadow)
                {
                    dropShadowQuad.Draw(gameTime, spriteBatch);
                }

                if (HasBorder)
                {
                    borderQuad.Draw(gameTime, spriteBatch);
                }

                bgQuad.Draw(gameTime, spriteBatch);

                foreach (HUDElement h in elements)
                {
                    h.Draw(gameTime, spriteBatch);
                }
            }
        }
    }
}
