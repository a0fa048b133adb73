/*
 * Highlights a UI element found by name. Invoke looks up the GameObject, takes its transform as a
 * RectTransform, and passes it with the chosen sprite, colour and animation type to
 * UIElementsHilghlight.Select. The action then finishes in the same call. New instances default to
 * the scale animation. The colour is stored through the SMAP colour helpers and the enum as an
 * int.
 */
using UnityEngine;
using UnityEngine.UI;
using FastSerialization;
using Refugees.EditorAttributes;
using Refugees.Common;
using Refugees.Common.Types;

public class StartHightlightUIAction : HighwayAction
{
    [EditInEditor]
    public string targetElement { get; set; }

    [EditInEditor]
    public SSPrite sprite { get; set; }

    [EditInEditor]
    public Color color { get; set; }

    [EditInEditor]
    public UIElementsHilghlight.AnimationType animationType { get; set; }

    public override void Invoke()
    {
        base.Invoke();

        // targetElement must name an active GameObject in the scene, because the result is used
        // without a null check.
        var go = GameObject.Find(targetElement);
        var rect = go.transform as RectTransform;
        UIElementsHilghlight.Select(rect, sprite, color, Image.Type.Simple, null, animationType);

        Done();
    }

    public StartHightlightUIAction()
    {
        animationType = UIElementsHilghlight.AnimationType.scale;
    }

    public override void OnSerialize(SMAP map)
    {
        base.OnSerialize(map);

        map.Strings["targetElement"] = targetElement;
        map["sprite"] = sprite;
        map.Objects["color"] = color.ColorToSMAP();
        // The animation type is stored as its int value, so reordering the enum changes how saved
        // data reads.
        map.Ints["animationType"] = (int)animationType;
    }
    public override void OnDeserialize(SMAP map)
    {
        base.OnDeserialize(map);

        targetElement = map.Strings["targetElement"];
        sprite = (SSPrite)map["sprite"];
        color = ColorExtension.ColorFromSMAP(map.Objects["color"]);
        animationType = (UIElementsHilghlight.AnimationType)map.Ints["animationType"];
    }
}
