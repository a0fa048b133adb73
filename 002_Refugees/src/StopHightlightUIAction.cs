/*
 * Removes a highlight from a UI element found by name: it passes the object's RectTransform to
 * UIElementsHilghlight.Deselect and finishes at once. Only the element name is serialized.
 */
using UnityEngine;
using FastSerialization;
using Refugees.EditorAttributes;

public class StopHightlightUIAction : HighwayAction
{
    [EditInEditor]
    public string targetElement { get; set; }

    public override void Invoke()
    {
        var go = GameObject.Find(targetElement);
        var rect = go.transform as RectTransform;

        UIElementsHilghlight.Deselect(rect);

        Done();
    }

    public override void OnSerialize(SMAP map)
    {
        base.OnSerialize(map);

        map.Strings["targetElement"] = targetElement;
    }
    public override void OnDeserialize(SMAP map)
    {
        base.OnDeserialize(map);

        targetElement = map.Strings["targetElement"];
    }
}
