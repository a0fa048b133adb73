/*
 * Generic base class for selecting entries of the objects array by index. SelectObject and
 * DeselectObject keep selectedObjs in step, call the OnSelectedObject or OnDeselectedObject hook
 * and then raise onChanged. Subclasses fill objects in UpdateObjects and react through the virtual
 * hooks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class ObjectSelection<T> : MonoBehaviour
{
    public T[] objects;

    public int maxAmount;
    public SELECT_OBJECT_REQUIREMENT<T> objectReuirement;

    public List<T> selectedObjs = new List<T>();

    public Action onChanged;

    /// <summary>
    /// pos must be an index into objects. Selection is by value: if an equal object is already in
    /// selectedObjs, the call returns false even for a different pos.
    /// </summary>
    public virtual bool SelectObject(int pos)
    {
        //if we havent selected this slot yet
        if (!selectedObjs.Contains(objects[pos]))
        {
            //try select
            if (objectReuirement == null || objectReuirement(objects[pos]))
            {
                selectedObjs.Add(objects[pos]);
                OnSelectedObject(pos);
                OnChanged();
                return true;
            }
        }
        return false;
    }

    public virtual bool DeselectObject(int pos)
    {
        // Out-of-range positions return false instead of throwing.
        if (pos < 0 || pos > objects.Length - 1) return false;
        if (selectedObjs.Contains(objects[pos]))
        {
            selectedObjs.Remove(objects[pos]);
            OnDeselectedObject(pos);
            OnChanged();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Deselects all the objects.
    /// </summary>
    public virtual void DeselectAll()
    {
        for (int i = 0; i < objects.Length; i++)
        {
            DeselectObject(i);
        }
    }
    /// <summary>
    /// Resets all the selected objects and calls OnReset() method.
    /// </summary>
    public void Reset()
    {
        // Clears everything in one step, so OnDeselectedObject is not called for each object;
        // subclasses undo their own state in OnReset.
        selectedObjs.Clear();
        OnReset();
        OnChanged();
    }

    protected virtual void OnChanged()
    {
        if (onChanged != null) onChanged();
    }

    public virtual void UpdateObjects()
    {
    }

    protected virtual void OnSelectedObject(int pos) { }
    protected virtual void OnDeselectedObject(int pos) { }
    public virtual void OnReset() { }
}
