/*
 * Condition that holds when the pawn group found by targetGroupID carries at least one item with
 * the weapon tag whose weapon-type property equals weaponType. A group id that resolves to no
 * instance gives false.
 */
using Refugees.Common.Types;
using Refugees.Conditions;
using Refugees.EditorAttributes;
using Refugees.Game;
using Refugees.Game.Entities;
using FastSerialization;

/// <summary>
/// Check if group has looted weapon type
/// </summary>
public class GroupHasWeapons : Condition
{
	[EditInEditor]
	public SStringProperty targetGroupID { get; set; }

	[EditInEditor]
	public WEAPON_TYPE weaponType { get; set; }

	public override bool IsTrue()
	{
		PawnsGroup targetGroup = EntityManager.GetInstance<PawnsGroup>( targetGroupID );
		if( targetGroup == null ) { return false; }

		var groupItems = targetGroup.GetAllItems();
		for (int i = 0; i < groupItems.Count; i++)
		{
			var item = groupItems[i];
			// The weapon-type property is read only after the item tag check passes, because &&
			// skips the right side for non-weapon items.
			if( item.itemType == TAGS.WEAPON && item.properties.GetPropertyValue<WEAPON_TYPE>( PROPERTIES.WEAPON_TYPE_ID ) == weaponType )
			{
				return true;
			}
		}

		return false;
	}

	public override void OnSerialize(SMAP map)
	{
		base.OnSerialize(map);

		map[nameof(targetGroupID)] = targetGroupID;
		// The enum is written as its member name text rather than its number.
		map.Strings[nameof(weaponType)] = weaponType.ToString();
	}

	public override void OnDeserialize(SMAP map)
	{
		base.OnDeserialize(map);

		targetGroupID = (SStringProperty)map[nameof(targetGroupID)];
		weaponType = map.GetEnum<WEAPON_TYPE>(nameof(weaponType));
	}
}
