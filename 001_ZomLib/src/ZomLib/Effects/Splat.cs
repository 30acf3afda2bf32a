/*
 * Holds one pooled splat's world position, width scale, fill and outline colours, and active flag.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ZomLib.Effects
{
    public class Splat
    {
        public Vector2 Position;
        public float Scale;
        public Color BaseColor;
        public Color OutlineColor;
        public bool IsActive;
    }
}
