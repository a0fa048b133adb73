/*
 * Base of all game rules. It tracks whether the rule is active and records its concrete type name
 * on the map when serialized. Deserialization restores nothing here, so the active flag is not
 * saved.
 */
using Refugees.Common.Events;
using FastSerialization;

public abstract class Rule : IFSSerializable
{
    public string id;

    private bool m_active;

    protected Rule()
    {

    }

    public virtual void Activate()
    {
        m_active = true;
    }

    public virtual void Deactivate()
    {
        m_active = false;
    }

    public bool IsActive()
    {
        return m_active;
    }

    public virtual void OnSerialize(SMAP map)
    {
        map.name = FS_Utility.GetFastSerializationTypeName(GetType());
    }

    public virtual void OnDeserialize(SMAP map)
    {
        
    }
}
