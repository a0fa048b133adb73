/*
 * Wraps an event name so ids can be saved by name, compared by value, and passed where a string is
 * expected through the implicit conversion.
 */
using FastSerialization;

namespace Refugees.Common.Events
{
    /// <summary>
    /// Event name. Two ids are equal when their names are, so an id read back from a save matches
    /// the one in EVENTS.
    /// </summary>
    public class EventID : IFSSerializable
    {
        private string m_name;

        /// <summary>
        /// Leaves the name null until New or OnDeserialize sets it; such an id equals only another
        /// null-named id and hashes to 0.
        /// </summary>
        public EventID()
        { }

        public static EventID New(string name)
        {
            EventID id = new EventID();
            id.m_name = name;
            return id;
        }

        public void OnSerialize(SMAP map)
        {
            map.Strings["name"] = m_name;
        }

        public void OnDeserialize(SMAP map)
        {
            m_name = map.Strings["name"];
        }

        /// <summary>
        /// A null id converts to a null string instead of throwing.
        /// </summary>
        public static implicit operator string(EventID id)
        {
            if (ReferenceEquals(id, null)) return null;

            return id.m_name;
        }

        public static bool operator ==(EventID a, EventID b)
        {
            if (ReferenceEquals(a, null)) return ReferenceEquals(b, null);

            return a.Equals(b);
        }

        public static bool operator !=(EventID a, EventID b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            EventID other = obj as EventID;
            return !ReferenceEquals(other, null) && other.m_name == m_name;
        }

        public override int GetHashCode()
        {
            // Uses the name's string hash, so ids equal by name hash alike, for example as
            // dictionary keys.
            return m_name == null ? 0 : m_name.GetHashCode();
        }

        public override string ToString()
        {
            return m_name;
        }
    }
}
