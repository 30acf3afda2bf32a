/*
 * Describes an item affix as a set of stat modifiers, each with its own MinVal to MaxVal range,
 * plus type filters, a level window, prefix or suffix placement and a frequency weight.
 */
using System.Collections.Generic;

namespace ZomDataTypes
{
    public enum ItemAffixTypeEnum
    {
        DamagePercent,
        ClipSizePercent,
        ReloadPercent,
        Piercing,
        FireRatePercent,
        RunWalkPercent
    }

    /// <summary>
    /// A struct, so reading one from Effects gives a copy, and any change must be written back into
    /// the list.
    /// </summary>
    public struct ModDataTemplate
    {
        public ItemAffixTypeEnum AffixType;
        public int MinVal;
        public int MaxVal;
    }

    public class ItemAffixTemplate
    {
        #region Fields

        public string Name; // e.g. "Bloody"
        public List<ModDataTemplate> Effects;
        public List<string> IncludeTypes; // If empty, means we allow all
        public List<string> ExcludeTypes; // If empty, means we allow all
        public bool IsPrefix;
        public int MinLevel;
        public int MaxLevel;
        public float Frequency;

        #endregion

        public ItemAffixTemplate()
        {
            Effects = new List<ModDataTemplate>();
            IncludeTypes = new List<string>();
            ExcludeTypes = new List<string>();
        }
    }
}
