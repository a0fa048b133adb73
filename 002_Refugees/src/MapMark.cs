/*
 * Editable map marker holding a grid location, prefab path, tags, text and sprites, serialized
 * through FastSerialization. Each mark carries an integer id from a counter shared by all
 * instances, and loading a mark pushes that counter up to the loaded id.
 */
using FastSerialization;
using Refugees.Common.Types;
using Refugees.EditorAttributes;
using UnityEngine;

public class MapMark : IFSSerializable
{
    /// <summary>
    /// Shared by every MapMark; holds the highest id issued or loaded so far.
    /// </summary>
    static int m_idsCounter = 0;
    int m_id;

    public MapMark()
    {
        // Pre-increment, so the first mark built gets id 1.
        m_id = ++m_idsCounter;
        tags = new Tags();
    }

    [EditInEditor]
    public SIntVector2 location { get; set; }

    [AssetPath(typeof(GameObject), false)]
    public string prefabPath { get; set; }

    [EditInEditor]
    public Tags tags { get; set; }

    [EditInEditor]
    public LText info { get; set; }

    [EditInEditor]
    public bool showInfo { get; set; }

    [EditInEditor]
    public SSPrite sprite { get; set; }

    [EditInEditor]
    public SSPrite navSprite { get; set; }

    [EditInEditor]
    public bool navArrow { get; set; }

    #region Serialization

    public void OnSerialize(SMAP map)
    {
        // Records the type name in the map alongside the field values.
        map.name = this.GetType().GetFastSerializationTypeName();
        map["location"] = location;
        map.Strings["prefabPath"] = prefabPath;
        map["tags"] = tags;
        map["info"] = info;
        map.Bools["showInfo"] = showInfo;
        map["sprite"] = sprite;
        map["navSprite"] = navSprite;
        map.Bools["navArrow"] = navArrow;
        map.Ints["m_id"] = m_id;
    }

    public void OnDeserialize(SMAP map)
    {
        location = (SIntVector2)map["location"];
        prefabPath = map.Strings["prefabPath"];
        tags = (Tags)map["tags"];
        info = (LText)map["info"];
        showInfo = map.Bools["showInfo"];
        sprite = (SSPrite)map["sprite"];
        navSprite = (SSPrite)map["navSprite"];
        navArrow = map.Bools["navArrow"];
        m_id = map.Ints["m_id"];

        // Raising the counter to the loaded id keeps marks created afterwards above it; loading id
        // 7 while the counter is 3 makes the next new mark 8.
        if (m_id > m_idsCounter)
        {
            m_idsCounter = m_id;
        }
    }

    #endregion

    public int GetID()
    {
        return m_id;
    }
}
