/*
 * Holds one timed subtitle, a localized text with a start time and duration, and writes and reads
 * these fields through an SMAP.
 */
using UnityEngine;
using Refugees.EditorAttributes;
using Refugees.Common.Types;

using FastSerialization;

/// <summary>
/// Timed subtitle.
/// </summary>
public class SlideSubtitleClip : IFSSerializable
{
    [EditInEditor]
    public float startTime { get; set; }
    [EditInEditor]
    public float duration { get; set; }
    [EditInEditor]
    public LText text { get; set; }

    public void OnSerialize(SMAP map)
    {
        // The map's name is set to this class's serialization type name before the three fields
        // are stored under the keys OnDeserialize reads.
        map.name = FS_Utility.GetFastSerializationTypeName(GetType());
        map.Floats["startTime"] = startTime;
        map.Floats["duration"] = duration;
        map["text"] = text;
    }

    public void OnDeserialize(SMAP map)
    {
        startTime = map.Floats["startTime"];
        duration = map.Floats["duration"];
        text = (LText)map["text"];
    }
}
