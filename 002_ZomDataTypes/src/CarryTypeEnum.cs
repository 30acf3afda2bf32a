/*
 * Values for WeaponTemplate.CarryType: primary, secondary or melee.
 */
namespace ZomDataTypes
{
    public enum CarryTypeEnum
    {
        Primary,
        Secondary,
        Melee
    }
}
