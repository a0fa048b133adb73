/*
 * Lets a pawn eat an item: it is refused for non-pawns and for pawns whose hunger value already
 * equals its maximum, and otherwise passes the item's caloric property to AddHunger.
 */
using Refugees.Config;

namespace Refugees.Game.Entities
{
	public class Food_Action : Item_Action
	{
		public Food_Action() { }
		

		public override bool CanUse(Item item, object target)
		{
			Pawn pawn = target as Pawn;

			if (pawn == null)
				return false;

			if (pawn.hunger.value == pawn.hunger.maxValue)
				return false;

			return base.CanUse(item, target);
		}

		public override void Use(Item item, object target)
		{
			Pawn pawn = (Pawn)target;
			int val = item.properties.GetPropertyValue<int>(PROPERTIES.CALORIC_ID);
			pawn.AddHunger( new HungerChangeInfo( val ) );
		}
	}
}
