/*
 * The character stats a level-up point can be spent on.
 */
namespace ZomLib.Stats
{
    public enum StatType
    {
        Strength,
        Dexterity,
        Vitality,
        Defense
    }
}
