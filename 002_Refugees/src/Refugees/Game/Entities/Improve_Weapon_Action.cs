/*
 * Improves a weapon item: only items tagged as weapons, other than the default hands, whose
 * improvement is 0 qualify. Use raises minimum and maximum damage by a fifth each.
 */
using Refugees.Util;

namespace Refugees.Game.Entities
{
	public class Improve_Weapon_Action : Item_Action
	{
		public Improve_Weapon_Action() { }
		
		public override bool CanUse(Item item, object target)
		{
			Item targetItem = target as Item;

			if (targetItem == null || targetItem.itemType != TAGS.WEAPON || targetItem.dataID == DefaultWeapons.Hands.dataID)
				return false;

			WeaponHelper helper = WeaponHelper.MakeItemAWeapon(targetItem);
			if (helper.improvement != 0)
				return false;

			return true;
		}

		public override void Use(Item item, object target)
		{
			Item targetItem = target as Item;

            RDEBUG.ASSERT(targetItem == null, "Item you're trying to pass is null or is not of type - \"Item\"!");
            RDEBUG.ASSERT(targetItem.itemType != TAGS.WEAPON, "Item you're tring to repair is not a weapon!");

            WeaponHelper helper = WeaponHelper.MakeItemAWeapon(targetItem);
			int targetMin = helper.minDamage;
			int targetMax = helper.maxDamage;

			// Integer division is used, so 12 becomes 12 + 12 / 5 = 14, and values below 5 gain
			// nothing.
			helper.minDamage = targetMin + targetMin / 5;
			helper.maxDamage = targetMax + targetMax / 5;
		}
	}
}
