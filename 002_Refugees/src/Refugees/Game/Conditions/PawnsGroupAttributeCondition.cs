/*
 * Compares a pawn group attribute against an editor-set target value. The group is found by
 * instanceID on the first call that succeeds and is then cached in a private field, so later
 * changes to instanceID have no effect once a group is held. Only currency is read. Any other
 * attribute, including walkEnergy, gives false. The operands are ordered target value first,
 * unlike PawnAttributeCondition.
 */
using Refugees.Common.Helpers;
using Refugees.Common.Types;
using Refugees.Conditions;
using Refugees.EditorAttributes;
using Refugees.Game.Entities;
using FastSerialization;

namespace Refugees.Game.Conditions
{
	public class PawnsGroupAttributeCondition : Condition
	{
		/// <summary>
		/// Cache filled by LoadGroup. It is not serialized, so a deserialized instance looks the
		/// group up again.
		/// </summary>
		private PawnsGroup group;
		
		public enum PawnsGroupAttributes
		{
			currency,
			walkEnergy
		};

		[EditInEditor]
		public SIntProperty targetValue { get; set; }

		[EditInEditor]
		public string instanceID { get; set; }

		[EditInEditor]
		public PawnsGroupAttributes attributeCondition { get; set; }
		
		[EditInEditor]
		public ComparasionType operationType { get; set; }

		private bool LoadGroup()
		{
			// Once a group has been found it is reused, and the id is not consulted again.
			if( group != null ) { return true; }
			
			group = EntityManager.GetInstance<PawnsGroup>(instanceID);			

			return group != null;
		}

		public override bool IsTrue()
		{
			if( LoadGroup() == false ) { return false; }

            IntAttribute groupValue;

			switch (attributeCondition)
			{
			    case PawnsGroupAttributes.currency:
			        groupValue = group.currency;
			        break;

				// walkEnergy and any other value end here, so this condition is false for them.
				default: return false;
			}

			// The target value is the left operand. With target 10 and currency 15, less gives
			// true (10 < 15) and more gives false.
			int value = this.targetValue.Value;

			switch (operationType)
			{
				case ComparasionType.equal:
					return value == (int)groupValue;
				case ComparasionType.less:
					return value < (int)groupValue;
				case ComparasionType.more:
					return value > (int)groupValue;
				case ComparasionType.lessorequal:
					return value <= (int)groupValue;
				case ComparasionType.moreorequal:
					return value >= (int)groupValue;
			}

			return false;
		}

		public override void OnSerialize(SMAP map)
		{
			base.OnSerialize(map);

			map.Strings[nameof(instanceID)] = instanceID;
			map.Strings[nameof(attributeCondition)] = attributeCondition.ToString();
			map.Strings[nameof(operationType)] = operationType.ToString();
			map[nameof(targetValue)] = targetValue;
		}

		public override void OnDeserialize(SMAP map)
		{
			base.OnDeserialize(map);
			
			instanceID = map.Strings[nameof(instanceID)];
			attributeCondition = map.GetEnum<PawnsGroupAttributes>(nameof(attributeCondition));
			operationType = map.GetEnum<ComparasionType>(nameof(operationType));
			targetValue = (SIntProperty)map[nameof(targetValue)];
		}
	}
}
