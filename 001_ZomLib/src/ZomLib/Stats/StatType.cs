/*
 * The character stats a level-up point can be spent on, in the order of PlayerStats' attribute
 * slots (Dexterity 0, Strength 1, Vitality 2, Defense 3), which AddPoint and GetStat index by value.
 */
namespace ZomLib.Stats
{
    public enum StatType
    {
        Dexterity,
        Strength,
        Vitality,
        Defense
    }
}
