/*
 * Relieves stress with an item: it is refused for non-pawns and for pawns whose stress is already
 * 0, and otherwise passes the item's stress property to TakeStress.
 */
namespace Refugees.Game.Entities
{
		public class Stress_Action : Item_Action
		{
			public Stress_Action() { }
			

		public override bool CanUse(Item item, object target)
		{
			Pawn pawn = target as Pawn;

			if (pawn == null)
				return false;

			if ((int)pawn.stress == 0)
				return false;

			return base.CanUse(item, target);
		}

		public override void Use(Item item, object target)
		{
			Pawn pawn = (Pawn)target;
			int val = item.properties.GetPropertyValue<int>(PROPERTIES.STRESS_ID);
			pawn.TakeStress( new StressChangeInfo( val ) );
		}
	}
}
