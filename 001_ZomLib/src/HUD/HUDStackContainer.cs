/*
 * Wraps HUDContainer with a StackLayoutManager sized to the container, so children stack in a row
 * or column, and can shrink or grow to the stack's bounds.
 */
using Microsoft.Xna.Framework;

namespace HUD
{
    public class HUDStackContainer : HUDContainer
    {
        public HUDStackContainer(Vector2 size, bool stackVertically) : base(size, new StackLayoutManager(new Rectangle(0,0,(int)size.X,(int)size.Y)){StackVertically = stackVertically})
        {
        }

        public void StretchToFitContents()
        {
            this.SetSize(((StackLayoutManager) this.layoutManager).GetMaxBounds());
        }
    }
}
