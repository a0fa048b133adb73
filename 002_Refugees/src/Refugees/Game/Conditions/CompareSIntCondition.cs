/*
 * Compares two editor-set int properties using the operator chosen in comparasionType. Equality
 * defers to the base comparison and its null check. Every other operator compares the two Values
 * directly, with m_value1 on the left. The operator is saved by name after the base values.
 */
using Refugees.Common.Helpers;
using Refugees.Common.Types;
using Refugees.Conditions;
using Refugees.EditorAttributes;
using FastSerialization;

namespace Refugees.Game.Conditions
{
	public class CompareSIntCondition : SPropertyConditionBase<SIntProperty, int, SIntProperty, int>
	{
		[EditInEditor]
		public ComparasionOperator comparasionType { get; set; }

		public override bool IsTrue()
		{
			switch (comparasionType)
			{
				case ComparasionOperator.equals:
					return base.IsTrue();

				case ComparasionOperator.less:
					// m_value1 is on the left, so with values 3 and 5 less gives true and more
					// gives false.
					return m_value1.Value < m_value2.Value;

				case ComparasionOperator.more:
					return m_value1.Value > m_value2.Value;

				case ComparasionOperator.lessorequals:
					return m_value1.Value <= m_value2.Value;

				case ComparasionOperator.moreorequals:
					return m_value1.Value >= m_value2.Value;
			}

			// Reached for any operator value not handled above.
			return false;
		}

		public override void OnSerialize(SMAP map)
		{
			base.OnSerialize(map);

			map.Strings[nameof(comparasionType)] = comparasionType.ToString();
		}

		public override void OnDeserialize(SMAP map)
		{
			base.OnDeserialize(map);
	
			comparasionType = map.GetEnum<ComparasionOperator>(nameof(comparasionType));
		}
	}
}
