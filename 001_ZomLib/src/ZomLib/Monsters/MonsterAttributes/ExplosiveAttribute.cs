/*
 * Makes a monster blow up when it dies. The explosion is set up in the constructor, so the current
 * scene's world must exist then. MaxDamage and MaxForce are zero until a caller sets them.
 */
using ZomLib.Weapons;

namespace ZomLib.Monsters.MonsterAttributes
{
    public class ExplosiveAttribute : MonsterAttribute
    {
        public int MaxDamage;
        public float MaxForce;

        protected Explosion explosion;

    	private static readonly float EXPLOSION_RADIUS = 8.5f;

        public ExplosiveAttribute(Monster monster)
            : base("Explosive", monster)
        {
            this.explosion = new Explosion();
            this.explosion.Initialize();
        }

        public override void OnDeath(IWeaponUser source)
        {
            base.OnDeath(source);

            // The visual scale is the monster's diameter, while the physics and damage radius is
            // fixed at 8.5.
            this.explosion.CreateExplosion(source, this.monster.Fixture.Body.Position, this.monster.SizeRadius*2, EXPLOSION_RADIUS, this.MaxForce, this.MaxDamage);            
        }
    }
}
