/*
 * Maps a surface material to the name of the audio cue played when it is hit.
 */
namespace ZomLib
{
    public class Material
    {
        public enum MaterialEnum { None, Flesh, Metal, Stone, Wood }
        protected static string FLESH_HIT_NAME = "flesh_hit";
        protected static string METAL_HIT_NAME = "metal_hit";
        protected static string STONE_HIT_NAME = "hit_stone";
        protected static string WOOD_HIT_NAME = "wood_hit";
        /// <summary>
        /// None, and any value outside the switch, returns an empty string instead of a cue name.
        /// </summary>
        public static string GetHitCueName(MaterialEnum mat)
        {
            switch (mat)
            {
                case MaterialEnum.Flesh:
                    return FLESH_HIT_NAME;
                case MaterialEnum.Metal:
                    return METAL_HIT_NAME;
                case MaterialEnum.Stone:
                    return STONE_HIT_NAME;
                case MaterialEnum.Wood:
                    return WOOD_HIT_NAME;
                default:
                    return string.Empty;
            }
        }
    }
}
