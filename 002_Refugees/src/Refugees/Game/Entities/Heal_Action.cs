/*
 * Heals a pawn with an item: it is refused for non-pawns and for pawns at full health, and
 * otherwise adds the item's heal property through AddHealth and raises the HEAL and
 * ACTIVE_ITEM_USED game-mode events.
 */
namespace Refugees.Game.Entities
{
	public class Heal_Action : Item_Action
	{
		public Heal_Action() { }
		
		public override bool CanUse(Item item, object target)
		{
			Pawn pawn = target as Pawn;

			if (pawn == null)
				return false;

			if ((int)pawn.health == pawn.health.maxValue)
				return false;

			return base.CanUse(item, target);
		}

		public override void Use(Item item, object target)
		{
			Pawn pawn = (Pawn)target;
			int heal = item.properties.GetPropertyValue<int>(PROPERTIES.HEAL_ID);
			pawn.AddHealth( new HealthChangeInfo( heal ) );

            // Message Types 
            MessageSystem.Notify( EVENT_GROUPS.GAME_MODE_EVENT_GROUP, EVENTS.HEAL);
            MessageSystem.Notify( EVENT_GROUPS.GAME_MODE_EVENT_GROUP, EVENTS.ACTIVE_ITEM_USED );
        }
	}
}
