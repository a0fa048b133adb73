/*
 * Combines editor-set child conditions with logical OR. Evaluation stops at the first child that
 * is true, and an empty array gives false. The children are saved as a serialization list map and
 * rebuilt from it.
 */
using FastSerialization;
using Refugees.Conditions;
using Refugees.EditorAttributes;

namespace Refugees.Game.Conditions
{
	public class OrConditions : Condition
	{
		[EditInEditor]
		public Condition[] m_orConditions { get; set; }

		public override bool IsTrue()
		{
			for (int i = 0; i < m_orConditions.Length; i++)
			{
			    if( m_orConditions[i].IsTrue() )
					{ return true; }
			}

			return false;
		}

		public override void OnSerialize(SMAP map)
		{
			base.OnSerialize(map);

            // The array is wrapped in a serialization list so each child condition is stored as
            // its own map.
            map.Objects[nameof(m_orConditions)] = m_orConditions.ToFS_SerializationList().ToMap();
		}

		public override void OnDeserialize(SMAP map)
		{
			base.OnDeserialize(map);
			
			m_orConditions = map.GetObjAs<FS_SerializationList<Condition>>(nameof(m_orConditions)).ToArray();
		}
	}
}
