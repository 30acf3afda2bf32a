/*
 * Makes a monster move 1.5 times as fast, compounding if applied repeatedly.
 */
namespace ZomLib.Monsters.MonsterAttributes
{
	public class ExtraFastAttribute : MonsterAttribute
	{
		public ExtraFastAttribute( Monster monster ) : base( "Extra Fast", monster )
		{
		}

		public override void Apply()
		{
			monster.MovementSpeed *= 1.5f;
			base.Apply();
		}
	}
}
