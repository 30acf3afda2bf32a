/*
 * A champion attribute that scales the monster's weapon damage range up by 30 percent before the
 * base Apply runs.
 */
using ZomDataTypes;

namespace ZomLib.Monsters.MonsterAttributes
{
    public class ExtraStrongAttribute : MonsterAttribute
    {
        public ExtraStrongAttribute(Monster monster)
            : base("Extra Strong", monster)
        {
        }

        public override void Apply()
        {
            // Results are truncated to int: a 10 to 20 range becomes 13 to 26.
            monster.Weapon.BaseDamageLowerBound = (int)(monster.Weapon.BaseDamageLowerBound * 1.3f);
            monster.Weapon.BaseDamageUpperBound = (int)(monster.Weapon.BaseDamageUpperBound * 1.3f);
            base.Apply();
        }
    }
}
