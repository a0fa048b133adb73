using System.Collections.Generic;

namespace Refugees.Game.Entities
{
    /// <summary>
    /// Debug switches by name, set from the debug console. A key never set is off.
    /// </summary>
    public static class DEBUG_KEYS
    {
        private static Dictionary<string, bool> m_keys = new Dictionary<string, bool>();

        public static bool GET_KEY(string key)
        {
            bool value;
            return m_keys.TryGetValue(key, out value) && value;
        }

        public static void SET_KEY(string key, bool value)
        {
            m_keys[key] = value;
        }
    }
}
