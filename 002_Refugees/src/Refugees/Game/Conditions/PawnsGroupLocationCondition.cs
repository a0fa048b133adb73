/*
 * Compares a pawn group's world location with an editor-set grid position. IsNotEqual flips the
 * outcome: the condition is true on a match when IsNotEqual is false, and true on a mismatch when
 * it is set. A missing group gives false in both modes.
 */
using Refugees.Common.Types;
using Refugees.Conditions;
using Refugees.EditorAttributes;
using Refugees.Game.Entities;
using FastSerialization;

namespace Refugees.Game.Conditions
{
	public class PawnsGroupLocationCondition : Condition
	{
		[EditInEditor]
		public SStringProperty targetGroup { get; set; }

		[EditInEditor]
		public SIntVector2 targetLocation { get; set; }

		[EditInEditor]
		public bool IsNotEqual { get; set; }

		public override bool IsTrue()
		{
			PawnsGroup group = EntityManager.GetInstance<PawnsGroup>(targetGroup.Value);
			if( group == null ) { return false; }

			// The group's location is cast to IntVector2 so it can be compared with the property's
			// Value.
			bool IsEqual = (IntVector2)group.woldLocation == targetLocation.Value;
			// Match with IsNotEqual false gives true. Match with IsNotEqual set gives false. A
			// mismatch returns IsNotEqual itself.
			if( IsEqual ) { return !IsNotEqual; }

			return IsNotEqual;
		}

		public override void OnSerialize(SMAP map)
		{
			base.OnSerialize(map);

			map.Objects[nameof(targetGroup)] = targetGroup.ToMap();
			map.Objects[nameof(targetLocation)] = targetLocation.ToMap();
			map.Bools[nameof(IsNotEqual)] = IsNotEqual;
		}

		public override void OnDeserialize(SMAP map)
		{
			base.OnDeserialize(map);
			
			targetGroup = map.GetObjAs<SStringProperty>(nameof(targetGroup));
			targetLocation = map.GetObjAs<SIntVector2>(nameof(targetLocation));

			IsNotEqual = map.Bools[nameof(IsNotEqual)];
		}
	}
}
