/*
 * Checks whether a pawn group holds item types named in a comma-separated string. With or set, any
 * one type is enough. Otherwise the whole array goes to GroupHasItems at once. The group is cached
 * after its first successful lookup.
 */
using Refugees.Common.Types;
using Refugees.Conditions;
using Refugees.EditorAttributes;
using Refugees.Game.Entities;
using FastSerialization;

namespace Refugees.Game.Conditions
{
	public class PawnsGroupItemsCondition : Condition
	{
		/// <summary>
		/// Cache of the looked-up group. It is not serialized, and once set it is kept even if
		/// targetGroupID changes.
		/// </summary>
		private PawnsGroup targetGroup;

		[EditInEditor]
		public string targetGroupID { get; set; }

		[EditInEditor]
		public SStringProperty items { get; set; }

		[EditInEditor]
		public bool or { get; set; }

		public override bool IsTrue()
		{
			if( targetGroup == null )
			{
				targetGroup = EntityManager.GetInstance<PawnsGroup>( targetGroupID );
			}

			if( targetGroup == null ) { return false; }

			bool satisfied;

			// The text is split on commas, with spaces as the characters trimmed from each entry.
			string[] itemTypes = items.Value.SplitAndTrimBegingAndEnd(new char[] { ',' }, new char[] { ' ' });
			
			if (or)
			{
				// In or mode, each type is tested on its own and the loop stops at the first one
				// the group has.
				satisfied = false;
				foreach (string itemType in itemTypes)
				{
					if (targetGroup.GroupHasItems(itemType))
					{
						satisfied = true;
						break;
					}
				}
			}
			else
			{
				satisfied = targetGroup.GroupHasItems(itemTypes);
			}

			return satisfied;
		}

		public override void OnSerialize(SMAP map)
		{
			base.OnSerialize(map);

			map.Strings[nameof(targetGroupID)] = targetGroupID;
			map[nameof(items)] = items;
			map.Bools[nameof(or)] = or;
		}

		public override void OnDeserialize(SMAP map)
		{
			base.OnDeserialize(map);

			targetGroupID = map.Strings[nameof(targetGroupID)];
			items = map[nameof(items)] as SStringProperty;
			or = map.Bools[nameof(or)];
		}
	}
}
