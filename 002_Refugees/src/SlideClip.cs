/*
 * Holds one timed image for a slide sequence, a sprite with a start time and duration, and stores
 * these fields in an SMAP for the serialization system.
 */
using UnityEngine;
using Refugees.EditorAttributes;
using Refugees.Common.Types;
using FastSerialization;

public class SlideClip : IFSSerializable
{
    [EditInEditor]
    public float startTime { get; set; }
    [EditInEditor]
    public float duration { get; set; }
    [EditInEditor]
    public SSpriteProperty sprite { get; set; }

    public void OnSerialize(SMAP map)
    {
        // The map is named with this class's serialization type name, so the stored entry carries
        // which class wrote it.
        map.name = FS_Utility.GetFastSerializationTypeName(GetType());
        map.Floats["startTime"] = startTime;
        map.Floats["duration"] = duration;
        map["sprite"] = sprite;
    }

    public void OnDeserialize(SMAP map)
    {
        startTime = map.Floats["startTime"];
        duration = map.Floats["duration"];
        sprite = (SSpriteProperty)map["sprite"];
    }
}
