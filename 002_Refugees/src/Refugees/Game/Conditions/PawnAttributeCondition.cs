/*
 * Compares one of a pawn's int attributes, picked by the attribute enum, against an editor-set
 * amount. The pawn is looked up by id on every call and is never cached, and a missing pawn gives
 * false. The pawn's value is always the left operand. For example, health 3 with amount 5 and less
 * gives true. Both enums are saved by name and parsed back with Enum.Parse.
 */
using System;
using Refugees.Common.Helpers;
using Refugees.Common.Types;
using Refugees.Conditions;
using Refugees.EditorAttributes;
using Refugees.Game.Entities;
using FastSerialization;

namespace Refugees.Game.Conditions
{
	public class PawnAttributeCondition : Condition
	{
		public enum TargetAttribute
		{
			health,
			stress,
			hunger
		};
		
		[EditInEditor]
		public SStringProperty pawnID { get; set; }

		[EditInEditor]
		public TargetAttribute attribute { get; set; }

		[EditInEditor]
		public SIntProperty amount { get; set; }

		[EditInEditor]
		public ComparasionType comparasionType { get; set; }
		
		public override bool IsTrue()
		{
			// Only the Value of the property is used to look up the pawn.
			Pawn pawn = EntityManager.GetInstance<Pawn>(pawnID.Value);
			if (pawn == null)
				return false;

			IntAttribute iattribute = null;

			// Picks which attribute object of the pawn the comparison below reads.
			switch (attribute)
			{
				case TargetAttribute.health:
					iattribute = pawn.health;
					break;
				case TargetAttribute.stress:
					iattribute = pawn.stress;
					break;
				case TargetAttribute.hunger:
					iattribute = pawn.hunger;
					break;
			}

			switch (comparasionType)
			{
				case ComparasionType.equal:
					return iattribute.value == amount.Value;
				case ComparasionType.less:
					return iattribute.value < amount.Value;
                case ComparasionType.lessorequal:
					return iattribute.value <= amount.Value;
				case ComparasionType.more:
					return iattribute.value > amount.Value;
				case ComparasionType.moreorequal:
					return iattribute.value >= amount.Value;
			}

			// Reached for any comparison type value not handled above.
			return false;
		}

		public override void OnSerialize(SMAP map)
		{
			base.OnSerialize(map);

			map.Objects[nameof(pawnID)] = pawnID.ToMap();
			map.Strings[nameof(attribute)] = attribute.ToString();
			map.Objects[nameof(amount)] = amount.ToMap();
			map.Strings[nameof(comparasionType)] = comparasionType.ToString();
		}

		public override void OnDeserialize(SMAP map)
		{
			base.OnDeserialize(map);

			pawnID = map.GetObjAs<SStringProperty>(nameof(pawnID));
			// Enum.Parse throws if the stored text is not a member name of the enum.
			attribute = (TargetAttribute)Enum.Parse(typeof(TargetAttribute), map.Strings[nameof(attribute)]);
			amount = map.GetObjAs<SIntProperty>(nameof(amount));
			comparasionType = (ComparasionType) Enum.Parse(typeof(ComparasionType), map.Strings[nameof(comparasionType)]);
		}
	}
}
