/*
 * The two ammo pools a character keeps: primary (limited) and secondary.
 */
namespace ZomLib.Stats
{
    public enum AmmoTypeEnum
    {
        Primary,
        Secondary
    }
}
