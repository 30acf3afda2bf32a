/*
 * Base for monster traits. Each trait keeps the monster it belongs to and has hooks that by
 * default change nothing: damage taken and the shot count come back unchanged, and death does
 * nothing. Subclasses override only the hooks they need.
 */
using ZomLib.Weapons;

namespace ZomLib.Monsters.MonsterAttributes
{
    public abstract class MonsterAttribute
    {
        public string Name;
        protected Monster monster;

        public MonsterAttribute(string name, Monster monster)
        {
            this.Name = name;
            this.monster = monster;
        }

        /// <summary>
        /// Called once when the attribute is added to a monster. Any alterations to the monster's variables should happen here.
        /// </summary>
        public virtual void Apply() { }

        /// <summary>
        /// The default returns the damage as given for every damage type, so a trait that doesn't
        /// override this leaves incoming damage unchanged.
        /// </summary>
        public virtual int ModifyDamageTaken(int damage, DamageType damageType)
        {
            return damage;
        }

        public virtual int ModifyNumShots(int numShots)
        {
            return numShots;
        }

        public virtual void OnDeath(IWeaponUser source)
        {
        }
    }
}
