/*
 * Changes the state of a UI button found by name. It can show or hide the GameObject, toggle
 * interactable, or set actionsQueueDependent on its UIButton component. When no object is found,
 * the action finishes without changes. Every path ends with Done in the same call. The button name
 * and the action type, as an int, are serialized.
 */
using UnityEngine;
using FastSerialization;
using Refugees.EditorAttributes;
using UnityEngine.UI;

public class UIButtonAction : HighwayAction
{
    public enum UIButtonActionType
    {
        setActive,
        setInactive,
        setInteractable,
        setUniteractable,
        setQueueDependent,
        setQueueIndependent
    }

    [EditInEditor]
    public string targetButton { get; set; }

    [EditInEditor]
    public UIButtonActionType actionType { get; set; }

    public override void Invoke()
    {
        base.Invoke();

        // GameObject.Find only finds active objects, so setActive cannot bring back a button that
        // is currently hidden.
        var go = GameObject.Find(targetButton);
        if (go == null)
        {
            Done();
            return;
        }

        // Only the last four cases use the component; show and hide change the GameObject and work
        // without a UIButton.
        var button = go.GetComponent<UIButton>();

        switch (actionType)
        {
            case UIButtonActionType.setActive:
                go.SetActive(true);
                break;
            case UIButtonActionType.setInactive:
                go.SetActive(false);
                break;
            case UIButtonActionType.setInteractable:
                button.interactable = true;
                break;
            case UIButtonActionType.setUniteractable:
                button.interactable = false;
                break;
            case UIButtonActionType.setQueueDependent:
                button.actionsQueueDependent = true;
                break;
            case UIButtonActionType.setQueueIndependent:
                button.actionsQueueDependent = false;
                break;
        }

        Done();
    }

    public override void OnSerialize(SMAP map)
    {
        base.OnSerialize(map);

        map.Strings["targetButton"] = targetButton;
        // The enum is stored as its int value, so reordering UIButtonActionType changes how saved
        // data reads.
        map.Ints["actionType"] = (int)actionType;
    }
    public override void OnDeserialize(SMAP map)
    {
        base.OnDeserialize(map);

        targetButton = map.Strings["targetButton"];
        actionType = (UIButtonActionType)map.Ints["actionType"];
    }
}
