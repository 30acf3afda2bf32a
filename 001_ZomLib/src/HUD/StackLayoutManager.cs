/*
 * Places elements one after another in a single row, or in a column when StackVertically is set,
 * inside a client area. Each element keeps a parallel LayoutData entry holding its constraints and
 * last computed rectangle. Layout re-reads every element's size and walks the list, accumulating
 * an offset along the stacking axis and aligning each element on the other axis. It clamps each
 * element into the safe area unless allowed outside, then positions it and lets it lay out its own
 * children. GetMaxBounds sums the stored rectangles to report the space the stack needs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace HUD
{
    public class StackLayoutManager : AbstractLayoutManager
    {
        /// <summary>
        /// Parallel to layoutData; index i in both lists describes the same element.
        /// </summary>
        protected List<ILayoutable> elements = new List<ILayoutable>();
        protected List<LayoutData> layoutData = new List<LayoutData>();
        
        protected struct LayoutData
        {
            public AlignmentConstraints Constraints;
            public Rectangle Region;
        }
        
        public bool StackVertically { get; set; }
        
        
        public StackLayoutManager(Rectangle clientArea)
            : this(clientArea, clientArea)
        {
        }

        public StackLayoutManager(Rectangle clientArea, Rectangle safeArea)
            : base(clientArea, safeArea)
        {
        }
        
        public StackLayoutManager(Viewport viewport)
            : base(viewport)
        {
        }
        
        
        /// <summary>
        /// Along the stacking axis it adds each height, pad and margin fraction of the safe area;
        /// across it keeps the largest extent. Vertical example: heights 20 and 30, widths 100 and
        /// 80, VerticalPad 5 and no margin give (100, 60). Sizes come from the last AddElement or
        /// Layout, so call Layout first if elements have since resized.
        /// </summary>
        public Vector2 GetMaxBounds()
        {
            Vector2 size = Vector2.Zero;
            
            foreach (LayoutData data in layoutData)
            {
                if (StackVertically)
                {
                    size.Y += data.Region.Height;
                    size.Y += data.Constraints.VerticalPad;
                    size.Y += data.Constraints.VerticalMargin * SafeArea.Height;

                    size.X = Math.Max(size.X, data.Region.Width);
                }
                else
                {
                    size.X += data.Region.Width;
                    size.X += data.Constraints.HorizontalPad;
                    size.X += data.Constraints.HorizontalMargin * SafeArea.Width;

                    size.Y = Math.Max(size.Y, data.Region.Height);
                }
            }
            
            return size;
        }

        public override void AddElement(ILayoutable element, object constraints)
        {
            LayoutData elementLayoutData;
            elementLayoutData = new LayoutData();
            // Only the size is recorded here; Layout computes the position.
            elementLayoutData.Region = new Rectangle(0, 0, (int)element.GetSize().X, (int)element.GetSize().Y);
            // constraints must be an AlignmentConstraints or this cast throws.
            elementLayoutData.Constraints = (AlignmentConstraints)constraints;

            elements.Add(element);
            layoutData.Add(elementLayoutData);
        }

        public override void ClearElements()
        {
            elements.Clear();
            layoutData.Clear();
        }
        
        /// <summary>
        /// Element sizes can change after they are added, so each rectangle is rebuilt from the
        /// element's current size while keeping its constraints.
        /// </summary>
        protected void RefreshLayoutData()
        {
            for (int i = 0; i < layoutData.Count; i++)
            {
                LayoutData data;
                data = new LayoutData();
                data.Region = new Rectangle(0, 0, (int)elements[i].GetSize().X, (int)elements[i].GetSize().Y);
                data.Constraints = layoutData[i].Constraints;

                this.layoutData[i] = data;
            }
        }

        public override void Layout()
        {
            RefreshLayoutData();

            int offset = 0;
            for (int i = 0; i < elements.Count; i++)
            {
                ILayoutable element = elements[i];
                LayoutData data = layoutData[i];
                
                AlignmentConstraints constraints = data.Constraints;
                Alignment alignment = constraints.AlignmentType;
                Rectangle elementArea = data.Region;

                // Margins are fractions of the client area plus fixed pads, truncated to whole
                // pixels.
                int verticalPad = (int)(ClientArea.Height * constraints.VerticalMargin + constraints.VerticalPad);
                int horizontalPad = (int)(ClientArea.Width * constraints.HorizontalMargin + constraints.HorizontalPad);

                if (StackVertically)
                {
                    // Each element is preceded by its own pad: with pads of 10 and heights 20 then
                    // 30, the tops land at ClientArea.Y+10 and ClientArea.Y+40.
                    elementArea.Y = ClientArea.Y + offset + verticalPad;

                    // Flags are tested Left, then Right, then HorizontalCenter; if none is set, X
                    // keeps the 0 from the refreshed rectangle.
                    if ((alignment & Alignment.Left) != 0)
                    {
                        elementArea.X = ClientArea.X + horizontalPad;
                    }
                    else if ((alignment & Alignment.Right) != 0)
                    {
                        elementArea.X = ClientArea.X + (int)(ClientArea.Width * (1.0f - constraints.HorizontalMargin) + constraints.HorizontalPad) - (int)elementArea.Width;
                    }
                    else if ((alignment & Alignment.HorizontalCenter) != 0)
                    {
                        elementArea.X = ClientArea.X + (ClientArea.Width - (int)elementArea.Width) / 2 + horizontalPad;
                    }

                    offset += elementArea.Height + verticalPad;
                }
                else
                {
                    elementArea.X = ClientArea.X + offset + horizontalPad;

                    if ((alignment & Alignment.Top) != 0)
                    {
                        elementArea.Y = ClientArea.Y + verticalPad;
                    }
                    else if ((alignment & Alignment.Bottom) != 0)
                    {
                        elementArea.Y = ClientArea.Y + (int)(ClientArea.Height * (1.0f - constraints.VerticalMargin) + constraints.VerticalPad) - (int)elementArea.Height;
                    }
                    else if ((alignment & Alignment.VerticalCenter) != 0)
                    {
                        elementArea.Y = ClientArea.Y + (ClientArea.Height - (int)elementArea.Height) / 2 + verticalPad;
                    }

                    offset += elementArea.Width + horizontalPad;
                }

                // Left is clamped before right, so an element wider than the safe area ends flush
                // with the right edge; likewise bottom wins over top.
                if (!constraints.AllowOutsideSafeArea)
                {
                    if (elementArea.Left < SafeArea.Left)
                        elementArea.X = SafeArea.Left;
                    if (elementArea.Right > SafeArea.Right)
                        elementArea.X = SafeArea.Right - elementArea.Width;
                    if (elementArea.Top < SafeArea.Top)
                        elementArea.Y = SafeArea.Top;
                    if (elementArea.Bottom > SafeArea.Bottom)
                        elementArea.Y = SafeArea.Bottom - elementArea.Height;
                }

                // Stored so GetMaxBounds sees the final rectangle.
                layoutData[i] = new LayoutData
                {
                    Region = elementArea,
                    Constraints = constraints
                };

                element.SetPosition(new Vector2(elementArea.X, elementArea.Y));

                // The element lays out its own children only after it has its position.
                element.Layout();
            }
        }
    }
}
