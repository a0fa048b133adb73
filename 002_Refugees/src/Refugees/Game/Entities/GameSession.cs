using FastSerialization;
using Refugees.Common.Events;

namespace Refugees.Game.Entities
{
    /// <summary>
    /// One game: the current world and its scene index, the day, the player and the rules. The
    /// values, entities and triggers are filled only while saving or after loading; SetGame hands
    /// them to their managers and drops the arrays.
    /// </summary>
    public class GameSession : IFSSerializable
    {
        public int m_worldIndex;
        public World m_world;
        public int m_day;
        public Player m_player;
        public RulesManager m_rules;
        public ValuesStorage m_values;
        public Item[] m_items;
        public Pawn[] m_pawns;
        public PawnsGroup[] m_groups;
        public Trigger[] m_triggers;

        public GameSession() { }

        /// <summary>
        /// Day 0 in world 0: SetDefaultGame calls NewDay right after SetGame, so play starts on day 1.
        /// Group and rules come from the "start" trigger's actions.
        /// </summary>
        public static GameSession New()
        {
            GameSession session = new GameSession();
            session.m_world = new World();
            session.m_player = new Player();
            session.m_player.tasks = new GameTasks();
            session.m_rules = new RulesManager();
            return session;
        }

        /// <summary>
        /// Counts the day and tells the world. Groups are not touched here: DaysRule calls
        /// PawnsGroup.OnNewDay itself after this.
        /// </summary>
        public void NewDay()
        {
            m_day++;
            MessageSystem.Notify(EVENT_GROUPS.WORLD_EVENT_GROUP, EVENTS.NEW_DAY);
        }

        /// <summary>
        /// Stops the active rules listening, while the world is still set (WorldConqueror reads it).
        /// </summary>
        public void Clear()
        {
            if (m_rules != null)
            {
                m_rules.DeactivateAll();
            }

            m_world = null;
            m_player = null;
            m_rules = null;
            m_values = null;
            m_items = null;
            m_pawns = null;
            m_groups = null;
            m_triggers = null;
        }

        public void SetWorld(World world) { m_world = world; }
        public World GetCurrentWorld() { return m_world; }

        public void OnSerialize(SMAP map)
        {
            map.Ints["m_worldIndex"] = m_worldIndex;
            map.Ints["m_day"] = m_day;
            map["m_world"] = m_world;
            map["m_player"] = m_player;
            map["m_rules"] = m_rules;
            map["m_values"] = m_values;
            map["m_items"] = m_items.ToFS_SerializationList();
            map["m_pawns"] = m_pawns.ToFS_SerializationList();
            map["m_groups"] = m_groups.ToFS_SerializationList();
            map["m_triggers"] = m_triggers.ToFS_SerializationList();
        }

        public void OnDeserialize(SMAP map)
        {
            m_worldIndex = map.Ints["m_worldIndex"];
            m_day = map.Ints["m_day"];
            m_world = map.GetObjAs<World>("m_world");
            m_player = map.GetObjAs<Player>("m_player");
            m_rules = map.GetObjAs<RulesManager>("m_rules");
            m_values = map.GetObjAs<ValuesStorage>("m_values");
            m_items = map.GetObjAs<FS_SerializationList<Item>>("m_items").FS_SerializationList_ToArray();
            m_pawns = map.GetObjAs<FS_SerializationList<Pawn>>("m_pawns").FS_SerializationList_ToArray();
            m_groups = map.GetObjAs<FS_SerializationList<PawnsGroup>>("m_groups").FS_SerializationList_ToArray();
            m_triggers = map.GetObjAs<FS_SerializationList<Trigger>>("m_triggers").FS_SerializationList_ToArray();
        }
    }
}
