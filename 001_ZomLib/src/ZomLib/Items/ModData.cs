/*
 * One effect of an item affix with its value rolled from a ModDataTemplate's range.
 */
using ZomDataTypes;

namespace ZomLib.Items
{
    public struct ModData
    {
        public ItemAffixTypeEnum AffixType;
        public int Val;
    }
}
