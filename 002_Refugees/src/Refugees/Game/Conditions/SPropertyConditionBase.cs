/*
 * Shared logic for conditions that compare two typed properties. It stores m_value1 and m_value2,
 * defers equality to CompareSProperty, and saves both as object maps. Subclasses pick the property
 * and value types through the type parameters.
 */
using Refugees.Common.Helpers;
using Refugees.Common.Types;
using Refugees.Conditions;
using Refugees.EditorAttributes;
using FastSerialization;

namespace Refugees.Game.Conditions
{
	/// <summary>
	/// Base class for all sproperty compare conditions
	/// </summary>
	public abstract class SPropertyConditionBase<A1, A2, B1, B2> : Condition where A1 : SProperty<A2>, new() where B1 : SProperty<B2>, new()
	{
		[EditInEditor]
		public A1 m_value1 { get; set; }

		[EditInEditor]
		public B1 m_value2 { get; set; }

		public override bool IsTrue()
		{
            // If exactly one Value is null, the result is false. Both null still go to
            // CompareSProperty. For non-nullable value types such as int or bool, Value never
            // equals null, so this test never fires.
            if (m_value1.Value == null && m_value2.Value != null || m_value1.Value != null && m_value2.Value == null) { return false; }
		    return m_value1.CompareSProperty(m_value2);
		}

		public override void OnSerialize(SMAP map)
		{
			base.OnSerialize(map);

			map.Objects[nameof(m_value1)] = m_value1.ToMap();
			map.Objects[nameof(m_value2)] = m_value2.ToMap();
		}

		public override void OnDeserialize(SMAP map)
		{
			base.OnDeserialize(map);
			
			m_value1 = map.GetObjAs<A1>(nameof(m_value1));
			m_value2 = map.GetObjAs<B1>(nameof(m_value2));
		}
	}
}
