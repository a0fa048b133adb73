/*
 * Serializable map point with a type, a grid location, an active flag and an id. A shared static
 * counter numbers each new point upward from 1, and loading a point lifts the counter to its saved
 * id.
 */
using FastSerialization;

public class EventPoint : IFSSerializable
{
    static int m_idsCounter = 0; 

    public POINT_TYPE pointType;
    public Refugees.Common.Types.IntVector2 location;
    public bool active;
    int m_id;
    
    public EventPoint()
    {
        m_id = ++m_idsCounter;
    }
    
    public EventPoint(Refugees.Common.Types.IntVector2 location)
        :this()
    {
        this.location = location;
    }

    public void OnDeserialize(SMAP map)
    {
        pointType = map.GetEnum<POINT_TYPE>("pointType");
        location = (Refugees.Common.Types.IntVector2)map["location"];
        active = map.Bools["active"];
        m_id = map.Ints["m_id"];
        // Keeps points created after loading from reusing an id already present in the loaded
        // data.
        if (m_id > m_idsCounter)
            m_idsCounter = m_id;
    }

    public void OnSerialize(SMAP map)
    {
        map.Strings["pointType"] = pointType.ToString();
        map["location"] = location;
        map.Bools["active"] = active;
        map.Ints["m_id"] = m_id;
    }

    public int GetID()
    {
        return m_id;
    }
}
