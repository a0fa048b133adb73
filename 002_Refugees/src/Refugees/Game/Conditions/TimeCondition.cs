/*
 * Compares the current day from RefugeesGame with an editor-set or constructor-given target day.
 * targetDay is the left operand: with target 3 on day 5, less gives true and more gives false. An
 * unhandled comparison type gives false. The comparison type is saved by name and the day as an
 * int.
 */
using Refugees.Common.Helpers;
using Refugees.Conditions;
using Refugees.EditorAttributes;
using FastSerialization;

namespace Refugees.Game.Conditions
{
	/// <summary>
	/// Check day by comparasion of current day and target day;
	/// </summary>
	public class TimeCondition : Condition
	{
		public TimeCondition() { }

		public TimeCondition( ComparasionType comparasionType, int targetDay)
		{
			this.comparasionType = comparasionType;
			this.targetDay = targetDay;
		}

		[EditInEditor]
		public ComparasionType comparasionType { get; set; }

		[EditInEditor]
		public int targetDay { get; set; }

		public override bool IsTrue()
		{
			// The day is read on each call, so the result follows game time.
			int day = RefugeesGame.GetCurrentDay();

			switch (comparasionType)
			{
				case ComparasionType.equal:
					return targetDay == day;

				case ComparasionType.less:
					return targetDay < day;
                
                case ComparasionType.lessorequal:
					return targetDay <= day;

				case ComparasionType.more:
					return targetDay > day;

				case ComparasionType.moreorequal:
					return targetDay >= day;
			}

			return false;
		}

		public override void OnSerialize(SMAP map)
		{
			base.OnSerialize(map);

			map.Strings[nameof(comparasionType)] = comparasionType.ToString();
			map.Ints[nameof(targetDay)] = targetDay;
		}

		public override void OnDeserialize(SMAP map)
		{
			base.OnDeserialize(map);

			comparasionType = map.GetEnum<ComparasionType>(nameof(comparasionType));
			targetDay = map.Ints[nameof(targetDay)];
		}
	}
}
