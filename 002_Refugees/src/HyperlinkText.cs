/*
 * A UI Text that tints character ranges and makes them clickable. While the pointer is inside,
 * LateUpdate maps the mouse position to a character index, finds the matching item and marks it
 * highlighted. It then rebuilds the mesh so that OnPopulateMesh repaints item ranges in their
 * color and multiplies the hovered range by highlightColor. A click invokes the hovered item's
 * action when it is interactable. Leaving the text clears the hover state and repaints.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class HyperlinkText : Text, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler {
	[System.NonSerialized]
	private HyperlinkItem currentItem;

	private bool highlighted;
	private bool mouseEntered;

	public Color highlightColor;
	public List<HyperlinkItem> items = new List<HyperlinkItem>();



	/// <summary>
	/// Returns the first item whose inclusive start..end range contains the index. Overlapping
	/// ranges resolve in list order.
	/// </summary>
	bool FindItem(out HyperlinkItem item, int index)
	{

		item = null;
		foreach (HyperlinkItem i in items) 
		{
			if (index >= i.start && index <= i.end) {
				item = i;
				break;
			}

		}

		return item != null;
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (currentItem != null && currentItem.interactable && currentItem.action != null) {
			currentItem.action.Invoke ();	
		}
	}

	/// <summary>
	/// The highlight is reset and recomputed every frame. Every path calls UpdateGeometry, so the
	/// mesh follows the pointer.
	/// </summary>
	void LateUpdate ()
	{
		if (!mouseEntered) {
			return;
		}

		if (highlighted) {
			highlighted = false;
		}
			
		Vector2 mousePos = InputManager.GetMousePosition ();

		Vector2 localMousePos = rectTransform.InverseTransformPoint (mousePos);


		int charIndex = UIUtility.GetCharacterIndexFromLocalPosition (this, localMousePos);
		// A negative index means the pointer is over no character.
		if (charIndex < 0) 
		{
			UpdateGeometry ();
			return;
		}


		HyperlinkItem foundItem;
		if (!FindItem (out foundItem, charIndex)) 
		{
			currentItem = null;
			UpdateGeometry ();
			return;
		}

		currentItem = foundItem;
		highlighted = true;

		UpdateGeometry ();
	}

	/// <summary>
	/// Assumes four vertices per character and colors vertices from start*4 up to, but not
	/// including, end*4. For example, start 2 and end 5 colors vertices 8 through 19, which are
	/// characters 2 to 4.
	/// </summary>
	protected override void OnPopulateMesh(VertexHelper toFill)
	{
		base.OnPopulateMesh (toFill);

		for (int i = 0; i < items.Count; i++)
		{
			HyperlinkItem item = items [i];

			int start = item.start * 4;
			int end = item.end * 4;


			for (int vi = start; vi < end; vi++)
			{
				UIVertex vert = new UIVertex();
				toFill.PopulateUIVertex (ref vert, vi);

				vert.color = item.color;
				toFill.SetUIVertex (vert, vi);
			}
		}

		if (highlighted && currentItem != null) 
		{
			int start = currentItem.start * 4;
			int end = currentItem.end * 4;

			Color c = currentItem.color * highlightColor;

			for (int vi = start; vi < end; vi++) {
				UIVertex vert = new UIVertex();
				toFill.PopulateUIVertex (ref vert, vi);

				vert.color = c;
				toFill.SetUIVertex (vert, vi);

			}
		}
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		mouseEntered = true;
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		mouseEntered = false;
		currentItem = null;
		highlighted = false;

		UpdateGeometry ();
	}
}
