/*
 * Anything a layout manager can place: it reports its size, takes a position and lays out its
 * own children.
 */
using Microsoft.Xna.Framework;

namespace HUD
{
    public interface ILayoutable
    {
        Vector2 GetSize();
        void SetPosition(Vector2 position);
        void Layout();
    }
}
