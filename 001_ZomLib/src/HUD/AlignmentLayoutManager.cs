/*
 * Places each added element inside the client area by its AlignmentConstraints: a horizontal and a
 * vertical anchor, a margin given as a fraction of the client size, and a pad in pixels. Layout
 * first re-reads every element's current size, computes its rectangle, clamps it into the safe
 * area unless allowed outside, then moves the element and asks it to lay out its own children.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace HUD
{
    public class AlignmentLayoutManager : AbstractLayoutManager
    {
        public AlignmentLayoutManager( Rectangle clientArea )
            : this( clientArea, clientArea )
        { }

        public AlignmentLayoutManager( Rectangle clientArea, Rectangle safeArea )
            : base( clientArea, safeArea )
        { }

        public AlignmentLayoutManager( Viewport viewport )
            : base( viewport )
        { }

        /// <summary>
        /// Entry i of layoutData always belongs to entry i of elements; only AddElement and
        /// ClearElements change their lengths, and they change both.
        /// </summary>
        protected List<ILayoutable> elements = new List<ILayoutable>();
        protected List<LayoutData> layoutData = new List<LayoutData>();

        protected struct LayoutData
        {
            public Rectangle Region;
            public AlignmentConstraints Constraints;
        }

        public override void AddElement( ILayoutable element, object constraints )
        {
            elements.Add( element );

            LayoutData layoutElement = new LayoutData();
            layoutElement.Region = new Rectangle(0, 0, (int)element.GetSize().X, (int)element.GetSize().Y);
            // The constraints must be an AlignmentConstraints; any other type fails this cast.
            layoutElement.Constraints = (AlignmentConstraints)constraints;
            layoutData.Add(layoutElement);
        }

        public override void ClearElements()
        {
            elements.Clear();
            layoutData.Clear();
        }

        protected void RefreshLayoutData()
        {
            // Sizes are read again because an element may have been resized since it was added;
            // the position restarts at 0,0 and the constraints are kept.
            for (int i = 0; i < layoutData.Count; i++)
            {
                LayoutData layoutElement = new LayoutData();
                layoutElement.Region = new Rectangle(0, 0, (int)elements[i].GetSize().X, (int)elements[i].GetSize().Y);
                layoutElement.Constraints = layoutData[i].Constraints;

                layoutData[i] = layoutElement;
            }
        }

        public override void Layout()
        {
            RefreshLayoutData();
            for (int i = 0; i < elements.Count; i++)
            {
                ILayoutable layoutElement = elements[i];
                LayoutData region = layoutData[i];

                AlignmentConstraints constraints = region.Constraints;
                Alignment al = constraints.AlignmentType;
                Rectangle level = region.Region;
                // If several flags are set, Left wins over Right and Right over HorizontalCenter;
                // with none set X stays 0, not ClientArea.X. Example for Right: a 1280-wide client
                // at X 0, margin 0.05, pad 0 and a 200-wide element give X = 1216 - 200 = 1016.
                // The pad is added in every case, so a positive pad always moves right.
                if ((al & Alignment.Left) != 0)
                {
                    level.X = ( ClientArea.X ) + (int)(ClientArea.Width * constraints.HorizontalMargin + constraints.HorizontalPad);
                }
                else if ((al & Alignment.Right) != 0)
                {
                    level.X = ( ClientArea.X ) + (int)(ClientArea.Width * (1f - constraints.HorizontalMargin) + constraints.HorizontalPad) - level.Width;
                }
                else if ((al & Alignment.HorizontalCenter) != 0)
                {
                    level.X = ( ClientArea.X ) + (ClientArea.Width - level.Width) / 2 + (int)(constraints.HorizontalMargin * ClientArea.Width + constraints.HorizontalPad);
                }
                // Vertical placement follows the same rules, with Top before Bottom before
                // VerticalCenter and a positive pad moving down.
                if ((al & Alignment.Top) != 0)
                {
                    level.Y = ( ClientArea.Y ) + (int)(ClientArea.Height * constraints.VerticalMargin + constraints.VerticalPad);
                }
                else if ((al & Alignment.Bottom) != 0)
                {
                    level.Y = ( ClientArea.Y ) + (int)(ClientArea.Height * (1f - constraints.VerticalMargin) + constraints.VerticalPad) - level.Height;
                }
                else if ((al & Alignment.VerticalCenter) != 0)
                {
                    level.Y = ( ClientArea.Y ) + (ClientArea.Height - level.Height) / 2 + (int)(constraints.VerticalMargin * ClientArea.Height + constraints.VerticalPad);
                }

                if (!constraints.AllowOutsideSafeArea)
                {
                    // Left is clamped before right and top before bottom, so an element larger
                    // than the safe area ends flush with the safe area's right or bottom edge.
                    if (level.Left < SafeArea.Left)
                        level.X = SafeArea.Left;
                    if (level.Right > SafeArea.Right)
                        level.X = SafeArea.Right - level.Width;
                    if (level.Top < SafeArea.Top)
                        level.Y = SafeArea.Top;
                    if (level.Bottom > SafeArea.Bottom)
                        level.Y = SafeArea.Bottom - level.Height;
                }

                layoutData[i] = new LayoutData
                {
                    Region = level,
                    Constraints = constraints,
                };

                // The position is set before the element's own Layout so that a nested manager
                // lays out its children against its new client area.
                layoutElement.SetPosition( new Vector2( level.X, level.Y ) );
                layoutElement.Layout();
            }
        }
    }
}
