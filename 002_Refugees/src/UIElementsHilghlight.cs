/*
 * Keeps a static map from highlighted RectTransforms to overlay objects stretched over them.
 * Select either builds an Image overlay or instantiates a prefab as a child of the target and
 * records it, while Deselect destroys the overlay and forgets the entry. Each of these first calls
 * FixSelection to drop entries whose targets were destroyed. The nested helper can add a
 * TweenScale to the target and removes it again when the overlay is destroyed.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using AMath;

public static class UIElementsHilghlight
{
	public enum AnimationType{none, scale};

	public static RectTransform target;
	/// <summary>
	/// One overlay per target; the sprite overload replaces an existing one, while the prefab
	/// overload keeps it and returns.
	/// </summary>
	static Dictionary<RectTransform, _ElementHightlight> selection = new Dictionary<RectTransform, _ElementHightlight>();
    public static void Select(RectTransform transform, Sprite selectionSprite, Color color,
        Image.Type imgType = Image.Type.Simple, Material mat = null, AnimationType animationType = AnimationType.none)
    {
        FixSelection();

        if (selection.ContainsKey(transform))
            Deselect(transform);

        GameObject go = new GameObject(string.Format("_{0}_sel_", transform.name));
        RectTransform rt = go.AddComponent<RectTransform>();
        Image img = go.AddComponent<Image>();
        img.type = imgType;
        img.color = color;
        // Not a raycast target, so the overlay does not catch the pointer events meant for the
        // element beneath it.
        img.raycastTarget = false;
        
        var le = go.AddComponent<LayoutElement>();
        // Ignored by layout so a layout group on the target does not move or resize the overlay.
        le.ignoreLayout = true;

        var helper = go.AddComponent<_ElementHightlight>();
		helper.animationType = animationType;

        // Parenting without keeping world position, with anchors spanning 0..1 and a zero
        // sizeDelta, stretches the overlay exactly over the target.
        rt.SetParent(transform, false);
        rt.anchorMin = Vector2.zero;
        rt.anchorMax = Vector2.one;
        rt.sizeDelta = Vector2.zero;

        img.sprite = selectionSprite;
        if (mat != null)
            img.material = mat;

        selection.Add(transform, helper);
    }

	public static void Select(RectTransform target, GameObject prefab, AnimationType animationType = AnimationType.none)
	{
		FixSelection();

		if (selection.ContainsKey(target))
			return;

		var go = GameObject.Instantiate(prefab);
		var rt = (RectTransform)go.transform;
		var helper = go.AddComponent<_ElementHightlight>();
		helper.animationType = animationType;

		rt.SetParent(target, false);
		rt.anchorMin = Vector2.zero;
		rt.anchorMax = Vector2.one;
		rt.sizeDelta = Vector2.zero;

		selection.Add(target, helper);
	}

    public static void Deselect(RectTransform transform)
    {
        FixSelection();

        if (transform != null && selection.ContainsKey(transform))
        {
            GameObject go = selection[transform].gameObject;
            // The entry is removed before Destroy, so the map never points at an object pending
            // destruction.
            selection.Remove(transform);

            GameObject.Destroy(go);
        }
    }

    static bool FixSelection()
    {
        bool changed = false;
        // Keys are copied because removing from the dictionary while enumerating it would throw;
        // the == null test is true for destroyed Unity objects.
        var keys = new List<RectTransform>(selection.Keys);
        for (int i = 0; i < keys.Count; i++)
        {
            if (keys[i] == null)
            {
                selection.Remove(keys[i]);
                changed = true;
            }
        }
        return changed;
    }

	private class _ElementHightlight : MonoBehaviour
	{
		public AnimationType animationType = AnimationType.none;
		List<UnityEngine.Object> dependencies = new List<UnityEngine.Object>();
		void Start()
		{
			Transform t = transform.parent;

			switch(animationType)
			{
				case AnimationType.none: break;
				// TweenScale goes on the highlighted parent, not the overlay, so it is tracked
				// here and destroyed in OnDestroy.
				case AnimationType.scale:{ dependencies.Add(t.gameObject.AddComponent<TweenScale>()); }break;
			}
		}

		void OnDestroy()
		{
			foreach(var o in dependencies)
				GameObject.Destroy(o);
			dependencies.Clear();
			dependencies = null;
		}
	}
}
