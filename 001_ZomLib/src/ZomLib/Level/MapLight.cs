/*
 * Holds a single world position for a map light.
 */
using Microsoft.Xna.Framework;

namespace ZomLib.Level
{
    public class MapLight
    {
        public Vector2 Position;

        public MapLight(Vector2 pos)
        {
            this.Position = pos;
        }
    }
}
