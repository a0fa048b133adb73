/*
 * Tests a state of the pawn group named by targetGroupID: whether it exists, is alive or not, has
 * a pawn below full health, or has a pawn with hunger at or below zero. The group is fetched once
 * and cached in a field that is not serialized. If no group is found, every type gives false.
 * canWalk has no case, so it always gives false.
 */
using Refugees.Common.Types;
using Refugees.Conditions;
using Refugees.EditorAttributes;
using Refugees.Game.Entities;
using FastSerialization;

namespace Refugees.Game.Conditions
{
	public class PawnsGroupCondition : Condition
	{
		public enum PawnsGroupConditionType
		{
			isAlive,
            isNotAlive,
			isHurt,
			isSomeoneStarving,
			canWalk,
			exist,
		};

		[EditInEditor]
		public SStringProperty targetGroupID { get; set; }
		
		[EditInEditor]
		public PawnsGroupConditionType conditionType { get; set; }

		private PawnsGroup group;

		public PawnsGroupCondition() { }

		/// <summary>
		/// Builds the condition in code: the id is wrapped in an SStringProperty, with null as the
		/// first constructor argument.
		/// </summary>
		public PawnsGroupCondition(string instanceID, PawnsGroupConditionType type)
		{
			targetGroupID = new SStringProperty( null, instanceID );
			conditionType = type;
		}

		private bool LoadGroup()
		{
			// A group cached by an earlier call is reused without checking whether targetGroupID
			// has changed.
			if (group != null)
			{
				return true;
			}

			// The SStringProperty is cast to string to get the lookup key.
			group = EntityManager.GetInstance<PawnsGroup>((string)targetGroupID);

			return group != null;
		}

		public override bool IsTrue()
		{
			if (LoadGroup() == false) { return false; }
			
            PawnsGroup group = this.group;
			switch (conditionType)
			{
				// Reaching this point means the lookup succeeded, so existence is already proven.
				case PawnsGroupConditionType.exist:
					return true;

				case PawnsGroupConditionType.isAlive:
					return group.IsAlive();
                
                case PawnsGroupConditionType.isNotAlive:
					return !group.IsAlive();

				case PawnsGroupConditionType.isHurt:
					for (int i = 0; i < group.pawns.Count; i++)
					{
						// Any single pawn below its health maxValue is enough. For example, 7 of
						// 10 gives true.
						if( (int)group.pawns[i].GetValue().health < group.pawns[i].GetValue().health.maxValue ) { return true; }
					}

					return false;

				case PawnsGroupConditionType.isSomeoneStarving:
					for (int i = 0; i < group.pawns.Count; i++)
					{
						// A hunger value of 0 or below counts as starving.
						if( (int) group.pawns[i].GetValue().hunger <= 0 ) { return true; }
					}

					return false;
			}

			// canWalk and any unlisted type fall through to false.
			return false;
		}

		public override void OnSerialize(SMAP map)
		{
			base.OnSerialize(map);

			map.Objects[nameof(targetGroupID)] = targetGroupID.ToMap();
			map.Strings[nameof(conditionType)] = conditionType.ToString();
		}

		public override void OnDeserialize(SMAP map)
		{
			base.OnDeserialize(map);

			targetGroupID = map.GetObjAs<SStringProperty>(nameof(targetGroupID));
			conditionType = map.GetEnum<PawnsGroupConditionType>(nameof(conditionType));
		}
	}
}
