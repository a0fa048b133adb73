/*
 * Shows a paged strip of item slots. UpdateObjects sorts objects, takes a singles list from them,
 * and fills each SelectableItem slot with the single at its slot index plus currentPos, hiding
 * slots past the end of that list. Slot events go to the base class's SelectObject and
 * DeselectObject. The left and right buttons move the page by one strip width, resetting the
 * selection before the slots are rebuilt. When alreadySelected is set, each rebuild preselects the
 * first visible slot.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Refugees.Game.Entities;

public class ItemSelection : ObjectSelection<Item>
{
    /// <summary>
    /// Filter for allowing selection
    /// </summary>
    public bool selectable = true;

    public SelectableItem[] items;

    public Button leftButton;

    public Button rightButton;

    /// <summary>
    /// Index into the singles list of the entry shown in slot 0. StepLeft and StepRight change it
    /// by items.Length, and UpdateObjects only ever sets it back to 0.
    /// </summary>
    int currentPos;
    /// <summary>
    /// Number of singles found by the last UpdateObjects; StepRight compares currentPos against it.
    /// </summary>
    int singlesAmount;
    public bool alreadySelected;

    //Unity

    private void Start()
    {
        if (leftButton != null) leftButton.onClick.AddListener(StepLeft);
        if (rightButton != null) rightButton.onClick.AddListener(StepRight);

        for (int i = 0; i < items.Length; i++)
        {
            // The int each slot raises is passed unchanged to the base methods as an index into
            // objects.
            items[i].onSelected += selectObject;
            items[i].onDeselected += deselectObject;
        }
    }

    //Input

    void selectObject(int pos)
    {
        SelectObject(pos);
    }

    void deselectObject(int pos)
    {
        DeselectObject(pos);
    }

    //Public

    public override void DeselectAll()
    {
        base.DeselectAll();
        for (int i = 0; i < items.Length; i++)
        {
            // The base pass empties the selection list; this pass clears each slot's own selected
            // state, hidden slots included.
            items[i].DeselectObject();
        }
    }

    public void StepLeft()
    {
        if (currentPos > 0)
        {
            // Reset runs first, so a page change always drops the current selection before the
            // page moves and the slots are rebuilt.
            Reset();
            currentPos -= items.Length;
            UpdateObjects();
        }
        OnChanged();
    }

    public void StepRight()
    {
        if (currentPos < singlesAmount)
        {
            Reset();
            currentPos += items.Length;
            UpdateObjects();
        }
        // OnChanged fires even when the guard blocks the move.
        OnChanged();
    }

    public override void UpdateObjects()
    {
        base.UpdateObjects();

        if (objects != null)
        {
            objects.ReorderBy(obj => obj.dataID);
        }
        else
        {
            objects = new Item[0];
        }

        List<Item> objs = new List<Item>(objects);

        List<Item> singles = new List<Item>(objs).GetSingles();
        singlesAmount = singles.Count;

        // If the list has shrunk below the current page, go back to the first page.
        if (objs.Count <= currentPos)
            currentPos = 0;

        for (int i = 0; i < items.Length; i++)
        {
            SelectableItem item = items[i];
            int objId = i + currentPos;
            if (objId >= singles.Count)
                item.gameObject.SetActive(false);
            else
            {
                Item obj = singles[objId];

                item.gameObject.SetActive(true);
                // id is the sum of the GetItems counts for every single before this one, which
                // makes it an offset into objs. For example, counts of 3 for singles[0] and 2 for
                // singles[1] give the slot showing singles[2] an id of 5.
                int id = 0;

                for (int j = 0; j < objId; j++)
                {
                    id += objs.GetItems(singles[j].dataID).Count;
                }

                item.id = id;
                item.selectable = selectable;
                item.obj = obj;
                if (objectReuirement != null)
                {
                    // Here the requirement only decides whether the slot can be pressed; the base
                    // SelectObject checks it again on selection.
                    item.interactable = objectReuirement(obj);
                }
                item.UpdateObject();
                if (item.text != null)
                {
                    // The label shows the count GetItems returns for this dataID.
                    int count = objs.GetItems(obj.dataID).Count;
                    item.text.localizationID = new LText(false, count.ToString());
                }
            }


        }

        if (leftButton != null) leftButton.interactable = currentPos > 0;
        // Enabled only while at least one single lies beyond this page. With 4 slots and 6
        // singles, page 0 gives 0 < 2, so it is enabled; page 4 gives 4 < 2, so it is disabled.
        if (rightButton != null) rightButton.interactable = currentPos < singles.Count - items.Length;

        //selected already?
        if (alreadySelected && objs.Count > 0 && currentPos < singles.Count)
        {
            // Preselects the first slot, picking the first item in objs of the type shown in slot 0.
            items[0].selected = true;
            items[0].UpdateObject();
            // This path writes selectedObjs directly, so objectReuirement is not checked and
            // onChanged is not raised.
            selectedObjs.Clear();
            selectedObjs.Add(objs[items[0].id]);
            OnSelectedObject(0);
        }
    }

    public override void OnReset()
    {
        base.OnReset();
        for (int i = 0; i < items.Length; i++)
        {
            items[i].selected = false;
            items[i].UpdateObject();
        }
    }

    protected override void OnSelectedObject(int pos)
    {
        base.OnSelectedObject(pos);
    }

    protected override void OnDeselectedObject(int pos)
    {
        base.OnDeselectedObject(pos);
    }

}
