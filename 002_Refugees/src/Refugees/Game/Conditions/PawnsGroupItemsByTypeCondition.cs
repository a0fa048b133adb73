/*
 * Checks that a pawn group carries at least a required count of items for each tag in items. An
 * empty or absent targetGroup means the player's group, and any other value is looked up by id.
 * Every requirement must be met. The first shortfall stops the loop, and an empty requirement list
 * gives true. The requirements are saved as a serialization list of ComparasionItem maps.
 */
using System.Collections.Generic;
using FastSerialization;
using Refugees.Common.Types;
using Refugees.Conditions;
using Refugees.EditorAttributes;
using Refugees.Game.Entities;

namespace Refugees.Game.Conditions
{
	public class PawnsGroupItemsByTypeCondition : Condition
	{
		/// <summary>
		/// One requirement: a tag and the minimum number of items carrying it.
		/// </summary>
		public class ComparasionItem : IFSSerializable
		{
            [EditInEditor]
            public Tag tag { get; set; }
			[EditInEditor]
			public int amount { get; set; }

			public void OnSerialize(SMAP map)
			{
				// Writes the type's fast-serialization name into the map, along with the tag and
				// amount.
				map.name = GetType().GetFastSerializationTypeName();
				map[nameof(tag)] = tag;
				map.Ints[nameof(amount)] = amount;
			}

			public void OnDeserialize(SMAP map)
			{
				tag = map[nameof(tag)] as Tag;
				amount = map.Ints[nameof(amount)];
			}
		}

		[EditInEditor]
		public SStringProperty targetGroup { get; set; }

		[EditInEditor]
		public ComparasionItem[] items { get; set; }

		public override bool IsTrue()
		{
			PawnsGroup group;
            if( targetGroup == null || string.IsNullOrEmpty( targetGroup.Value ) )
			{
				group = RefugeesGame.GetPlayerGroup();
			}
			else
			{
            	group = EntityManager.GetInstance<PawnsGroup>( targetGroup.Value );
			}

			if( group == null ) { return false; }

			// Stays true unless some requirement is short, so an empty items array passes.
			bool satisfied = true;

			List<Item> groupItems = group.GetAllItems(true);
			for (int i = 0; i < items.Length; i++)
			{
				List<Item> itemsOfType = ItemsUtility.GetAllItemsOfType( groupItems, new Tag[] { items[i].tag } );
				// With tag amount 2 and only 1 matching item, 1 < 2 sets the result to false and
				// ends the loop.
				if ( itemsOfType.Count < items[i].amount )
				{
					satisfied = false;
					break;
				}
			}

			return satisfied;
		}

		public override void OnSerialize(SMAP map)
		{
			base.OnSerialize(map);

			map[nameof(targetGroup)] = targetGroup;
			map[nameof(items)] = items.ToFS_SerializationList();
		}

		public override void OnDeserialize(SMAP map)
		{
			base.OnDeserialize(map);
			
			targetGroup = map[nameof(targetGroup)] as SStringProperty;
			// Converts the deserialized list back to an array through the list type's explicit
			// conversion.
			items = (ComparasionItem[])map.GetObjAs<FS_SerializationList<ComparasionItem>>( nameof(items) );
		}
	}
}
