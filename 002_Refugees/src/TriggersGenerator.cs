/*
 * Hands out new triggers picked at random from a list of names. In limited mode each name is
 * removed once drawn, so each is given once and then GetTrigger returns null; otherwise names can
 * repeat. Only the mode and the remaining names are saved.
 */
using System.Collections.Generic;
using FastSerialization;

public class TriggersGenerator : IFSSerializable
{
    // triggers presets
    public string[] triggersPresets;

    // current generated triggers names
    private List<string> available;

    // true if your generted trigger is singletone 
    private bool limited;

    /// <summary>
    /// Used before OnDeserialize, which fills the mode and the remaining names.
    /// </summary>
    public TriggersGenerator()
    {
    }

    public TriggersGenerator(bool limited, params string[] triggers)
    {
        triggersPresets = triggers;
        this.limited = limited;
        // A copy, so removing drawn names leaves triggersPresets intact.
        available = new List<string>(triggers);
    }

    public Trigger GetTrigger()
    {
        if (available.Count == 0)
            return null;

        string trigger_name = available.GetRandom();

        Trigger trigger = TriggersManager.GetTriggerAsNew(trigger_name);

        if (limited)
            available.Remove(trigger_name);

        return trigger;
    }

    public void OnSerialize(SMAP map)
    {
        map.name = GetType().GetFastSerializationTypeName();
        map.Bools["limited"] = limited;
        map["available"] = available.ToFS_SerializationList<string>();
    }

    public void OnDeserialize(SMAP map)
    {
        limited = map.Bools["limited"];
        available = map.GetObjAs<FS_SerializationList<string>>("available");
    }
}
