/*
 * Cancels projectile damage completely and passes every other damage type on to the base modifier
 * unchanged.
 */
namespace ZomLib.Monsters.MonsterAttributes
{
    public class ImmuneToProjectileAttribute : MonsterAttribute
    {
        public ImmuneToProjectileAttribute(Monster monster)
            : base("Immune to Projectiles", monster)
        {
            
        }

        public override int ModifyDamageTaken(int damage, DamageType damageType)
        {
            if (damageType == DamageType.Projectile)
            {
                return 0;
            }

            return base.ModifyDamageTaken(damage, damageType);
        }
    }
}
