using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// One slot of an ObjectSelection: a button showing obj that toggles its selected state on click
/// and reports its id through onSelected and onDeselected.
/// </summary>
public abstract class SelectableObject<T> : UIButton
{
    [NonSerialized]
    public int id;
    [NonSerialized]
    public T obj;
    [NonSerialized]
    public bool selected;

    public bool selectable = true;

    /// <summary>
    /// Shown while the slot is selected; optional.
    /// </summary>
    public GameObject selectedMark;

    public event Action<int> onSelected;
    public event Action<int> onDeselected;

    public override void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);

        if (!interactable || !selectable)
            return;

        if (selected)
            DeselectObject();
        else
            SelectObject();
    }

    /// <summary>
    /// State is set before the listeners run, so a listener that refreshes the slots sees it.
    /// </summary>
    public void SelectObject()
    {
        selected = true;
        if (onSelected != null)
            onSelected(id);
        UpdateObject();
    }

    /// <summary>
    /// Does nothing on a slot that is not selected, so deselecting every slot reports only the
    /// selected ones.
    /// </summary>
    public void DeselectObject()
    {
        if (!selected)
            return;
        selected = false;
        if (onDeselected != null)
            onDeselected(id);
        UpdateObject();
    }

    public virtual void UpdateObject()
    {
        if (selectedMark != null)
            selectedMark.SetActive(selected);
    }
}
