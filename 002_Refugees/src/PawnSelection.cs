/*
 * Binds a fixed set of SelectablePawn widgets to the pawn selection kept by the ObjectSelection
 * base class. Start subscribes to each widget's select and deselect events. The handlers update
 * the base selection, then call UpdateObjects to re-sync every widget: widgets past the end of
 * objects are hidden, and the rest get their index, pawn and interactable state.
 */
using UnityEngine;

public class PawnSelection : ObjectSelection<Refugees.Game.Entities.Pawn>
{
    public SelectablePawn[] characters;

    void Start()
    {
        for (int i = 0; i < characters.Length; ++i)
        {
            characters[i].onSelected += selectObject;
            characters[i].onDeselected += deselectObject;
        }
    }

    void selectObject(int pos)
    {
        // When the selection is already full, the most recently selected pawn is dropped first.
        // With maxAmount 1 and one pawn chosen, 1 + 1 > 1, so the old widget is deselected before
        // the new pawn is added.
        if (selectedObjs.Count != 0 && selectedObjs.Count + 1 > maxAmount)
        {
            // The widget index equals the pawn's index in objects because UpdateObjects assigns
            // objects[i] to characters[i].
            int lastObjID = System.Array.IndexOf(objects, selectedObjs[selectedObjs.Count-1]);
            characters[lastObjID].DeselectObject();
        }
                
        SelectObject(pos);
                
        UpdateObjects();
    }

    void deselectObject(int pos)
    {
        DeselectObject(pos);

        UpdateObjects();
    }

    public override void DeselectAll()
    {
        base.DeselectAll();

        for (int i = 0; i < characters.Length; ++i)
        {
            characters[i].DeselectObject();
        }
    }

    public override void UpdateObjects()
    {
        base.UpdateObjects();

        for (int i = 0; i < characters.Length; ++i)
        {
            if (i >= objects.Length)
            {
                characters[i].gameObject.SetActive(false);
            }
            else
            {
                characters[i].gameObject.SetActive(true);
                characters[i].id = i;
                characters[i].obj = objects[i];
                characters[i].UpdateObject();

                // Without a requirement delegate, the widget's interactable flag keeps whatever
                // value it had.
                if (objectReuirement != null)
                {
                    characters[i].interactable = objectReuirement(objects[i]);
                }
            }
        }
    }

    public override void OnReset()
    {
        base.OnReset();

        for (int i = 0; i < characters.Length; ++i)
        {
            characters[i].selected = false;
            characters[i].UpdateObject();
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
