/*
 * Lists optional monster traits, with None as the zero default.
 */
namespace ZomDataTypes
{
    public enum MonsterAttributeType
    {
        None,
        ExtraStrong,
        ExtraHealth,
        ExtraFast,
        Explosive,
        ImmuneToProjectile
    }
}
