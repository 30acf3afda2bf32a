/*
 * Named collision categories: monsters are Cat3, and melee damage circles and the hitboxes they
 * strike are Cat6.
 */
using FarseerPhysics.Dynamics;

namespace ZomLib
{
    public static class CollisionType
    {
        public const Category None = Category.None;
        public const Category Monster = Category.Cat3;
        public const Category Melee = Category.Cat6;
    }
}
