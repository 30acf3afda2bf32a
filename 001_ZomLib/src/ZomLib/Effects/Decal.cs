/*
 * Plain data record for one splat: texture data, tint, position, scale and whether the slot is in
 * use.
 */
using Microsoft.Xna.Framework;

namespace ZomLib.Effects
{
    public class Decal
    {
        public SplatSystem.TextureData TextureData;
        public Color Tint;
        public Vector2 Position;
        public bool IsActive;
        public float Scale;
    }
}
