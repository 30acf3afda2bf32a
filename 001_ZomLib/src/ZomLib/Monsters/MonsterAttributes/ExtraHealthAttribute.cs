/*
 * Makes a monster tougher by raising its maximum health and refilling it: 100 becomes 170.
 */
namespace ZomLib.Monsters.MonsterAttributes
{
	public class ExtraHealthAttribute : MonsterAttribute
	{
		public ExtraHealthAttribute( Monster monster ) : base( "Extra Health", monster )
		{
		}

		public override void Apply()
		{
			monster.MaxHealth = (int)(1.5f * monster.MaxHealth) + 20;
			monster.Health = monster.MaxHealth;
			base.Apply();
		}
	}
}
