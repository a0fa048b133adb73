/*
 * Repairs a weapon item. It is allowed only for items tagged as weapons whose health is below the
 * maximum. Use restores health to healthMax, increments REPAIRED_ITEMS_COUNT in the main value
 * storage and raises ACTIVE_ITEM_USED.
 */
using Refugees.Util;

namespace Refugees.Game.Entities
{
	public class Repair_Action : Item_Action
	{
		public Repair_Action() { }
		

		public override bool CanUse(Item item, object target)
		{
			Item targetItem = target as Item;

			if (targetItem == null || targetItem.itemType != TAGS.WEAPON)
				return false;

			WeaponHelper helper = WeaponHelper.MakeItemAWeapon( targetItem );
			if (helper.health >= helper.healthMax)
				return false;

			return true;
		}

		public override void Use(Item item, object target)
		{
		    Item targetItem = target as Item;

		    RDEBUG.ASSERT(targetItem == null, "Item you're trying to pass is null or is not of type - \"Item\"!");
		    RDEBUG.ASSERT(targetItem.itemType != TAGS.WEAPON, "Item you're tring to repair is not a weapon!");

		    WeaponHelper helper = WeaponHelper.MakeItemAWeapon(targetItem);
		    helper.health = helper.healthMax;

            // Reads the counter, adds one and writes it back; unlike Item.GetInfo, this does not
            // check ValuesStorage.Main for null.
            ValuesStorage.Main.SetInt("REPAIRED_ITEMS_COUNT", ValuesStorage.Main.GetInt("REPAIRED_ITEMS_COUNT") + 1);

            MessageSystem.Notify( EVENT_GROUPS.GAME_MODE_EVENT_GROUP, EVENTS.ACTIVE_ITEM_USED );
        }
	}
}
