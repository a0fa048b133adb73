/*
 * Groups compare by number alone, so a group read back through OnSerialize and OnDeserialize
 * equals the one written; the number is all that is stored.
 */
using FastSerialization;

namespace Refugees.Common.Events
{
    /// <summary>
    /// Message-system group, identified by a number. New() numbers groups 0, 1, 2... in call
    /// order; NULL (-1) is no group, which MessageSystem sends to every group.
    /// </summary>
    public class EventGroup : IFSSerializable
    {
        /// <summary>
        /// Starts at -1 so the first New() call returns id 0.
        /// </summary>
        private static int m_lastID = -1;

        public static readonly EventGroup NULL = new EventGroup(-1);

        private int m_id;

        public EventGroup()
        { }

        public EventGroup(int id)
        {
            m_id = id;
        }

        public static EventGroup New()
        {
            return new EventGroup(++m_lastID);
        }

        public void OnSerialize(SMAP map)
        {
            map.Ints["id"] = m_id;
        }

        public void OnDeserialize(SMAP map)
        {
            m_id = map.Ints["id"];
        }

        /// <summary>
        /// Checks a for null first so a == null never calls Equals on null; two nulls are equal.
        /// </summary>
        public static bool operator ==(EventGroup a, EventGroup b)
        {
            if (ReferenceEquals(a, null)) return ReferenceEquals(b, null);

            return a.Equals(b);
        }

        public static bool operator !=(EventGroup a, EventGroup b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            EventGroup other = obj as EventGroup;
            return !ReferenceEquals(other, null) && other.m_id == m_id;
        }

        public override int GetHashCode()
        {
            // Equal groups share an id, so the id alone keeps hashing consistent with Equals.
            return m_id;
        }
    }
}
