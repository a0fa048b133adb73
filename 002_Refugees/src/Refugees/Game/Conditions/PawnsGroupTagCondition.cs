/*
 * True when the pawn group with the editor-set id exists and its tags contain the editor-set tag.
 * The group is looked up on every call. Both fields are saved as object maps.
 */
using Refugees.Common.Types;
using Refugees.Conditions;
using Refugees.EditorAttributes;
using Refugees.Game.Entities;
using FastSerialization;

namespace Refugees.Game.Conditions
{
	public class PawnsGroupTagCondition : Condition
	{
		[EditInEditor]
		public SStringProperty groupID { get; set; }

		[EditInEditor]
		public Tag tag { get; set; }

		public override bool IsTrue()
		{
            PawnsGroup group = EntityManager.GetInstance<PawnsGroup>(groupID.Value);
			// The null check comes first, so a missing group returns false before its tags are
			// read.
			if( group != null && group.tags.Contains( tag ) ) { return true; }
			return false;
		}

		public override void OnSerialize(SMAP map)
		{
			base.OnSerialize(map);

			map.Objects[nameof(groupID)] = groupID.ToMap();
			map.Objects[nameof(tag)] = tag.ToMap();
		}

		public override void OnDeserialize(SMAP map)
		{
			base.OnDeserialize(map);

			groupID = map.GetObjAs<SStringProperty>(nameof(groupID));
			tag = map.GetObjAs<Tag>(nameof(tag));
		}
	}
}
