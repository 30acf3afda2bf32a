/*
 * Base for layout managers: keeps a client area to place elements in and a safe area they can be
 * clamped to, and leaves element storage and placement to subclasses. Because it is itself
 * ILayoutable, a manager can be added to another manager, which moves it with SetPosition before
 * calling its Layout.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace HUD
{
    public abstract class AbstractLayoutManager : ILayoutable
    {
        public abstract void AddElement(ILayoutable element, object constraints);
        public abstract void ClearElements();
        public abstract void Layout();

        public Rectangle ClientArea { get; protected set; }
        public Rectangle SafeArea { get; protected set; }

        public AbstractLayoutManager(Rectangle clientArea)
            : this(clientArea, clientArea)
        { }

        public AbstractLayoutManager(Rectangle clientArea, Rectangle safeArea)
        {
            ClientArea = clientArea;
            SafeArea = safeArea;
        }

        public AbstractLayoutManager(Viewport viewport)
        {
            ClientArea = new Rectangle(viewport.X, viewport.Y, viewport.Width, viewport.Height);
            SafeArea = viewport.TitleSafeArea;
        }

        public Vector2 GetSize()
        {
            return new Vector2( ClientArea.Width, ClientArea.Height );
        }

        internal Vector2 GetSafeSize()
        {
            return new Vector2(SafeArea.Width, SafeArea.Height);
        }

        public void SetSize(Vector2 size)
        {
            // The safe area keeps its proportion of the client area, and its origin is not moved:
            // with a 1280x720 client and a 1152x648 safe area both ratios are 0.9, so SetSize(800,
            // 300) gives a 720x270 safe area.
            float widthRatio = (float)SafeArea.Width / (float)ClientArea.Width;
            float heightRatio = (float)SafeArea.Height / (float)ClientArea.Height;

            ClientArea = new Rectangle(ClientArea.X, ClientArea.Y, (int)size.X, (int)size.Y);
            SafeArea = new Rectangle(SafeArea.X, SafeArea.Y, (int)(size.X * widthRatio), (int)(size.Y * heightRatio));
        }

        public void SetPosition(Vector2 pos)
        {
            // Moves the client area to pos and places the safe area at pos plus the
            // safe-minus-client offset measured before the move; both sizes are kept.
            Point difference = new Point(SafeArea.X - ClientArea.X, SafeArea.Y - ClientArea.Y);
            ClientArea = new Rectangle((int)pos.X, (int)pos.Y, ClientArea.Width, ClientArea.Height);
            SafeArea = new Rectangle((int)pos.X + difference.X, (int)pos.Y + difference.Y, SafeArea.Width, SafeArea.Height);
        }
    }
}
