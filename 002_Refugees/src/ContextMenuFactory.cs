/*
 * Builds a context menu UI hierarchy at runtime from a list of ContextMenuItem entries, using the
 * sprites, colors and font set on this serializable object. CreateContextMenu makes a root object
 * under the canvas, a panel that stacks one row per item and sizes itself to fit, and a text child
 * in each row. It then attaches a ContextMenu component and hands it the panel, the items and the
 * buttons. The overload without a position places the menu at the current mouse position.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[System.Serializable]
public class ContextMenuFactory
{
	public Sprite contextMenuPanelSprite;
	public Color contextMenuPanelColor;
	public Sprite contextMenuItemSprite;
	public Color contextMenuItemColor;
	public Color contextMenuItemTextColor;
	public Font contextMenuItemTextFont;

	public ContextMenu CreateContextMenu(Vector2 position, params ContextMenuItem[] menuItem)
	{
		GameObject contextObject = new GameObject("_contextMenu_");
		RectTransform contextRect = contextObject.AddComponent<RectTransform> ();
		contextRect.SetParent (CanvasExtension.GetCanvas().transform, false);

		// With zero anchors and pivot, the root's bottom-left corner sits exactly at the given
		// position, so the menu opens up and to the right of it.
		contextRect.anchorMax = contextRect.anchorMin = Vector2.zero;
		contextRect.pivot = Vector2.zero;
		contextRect.sizeDelta = Vector2.zero;
		contextRect.position = position;

		GameObject panelObj = new GameObject("Panel");
		RectTransform panelRect = panelObj.AddComponent<RectTransform>();
		panelRect.transform.SetParent (contextRect, false);
		panelRect.anchorMax = panelRect.anchorMin = Vector2.zero;
		panelRect.pivot = new Vector2(0,0);
		panelRect.anchoredPosition = Vector2.zero;
	
		Image panelImage = panelObj.AddComponent<Image> ();
		panelImage.sprite = contextMenuPanelSprite;
		panelImage.color = contextMenuPanelColor;
		panelImage.type = Image.Type.Sliced;

		// The panel lays out rows from the lower left, and its ContentSizeFitter resizes it to the
		// layout's preferred size. It has no fixed size.
		VerticalLayoutGroup layoutGroup = panelObj.AddComponent<VerticalLayoutGroup> ();
		layoutGroup.childAlignment = TextAnchor.LowerLeft;
		layoutGroup.padding = new RectOffset(5,5,5,5);

		ContentSizeFitter mainSizeFitter = panelObj.AddComponent<ContentSizeFitter> ();
		mainSizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
		mainSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

		List<UIButton> buttons = new List<UIButton> ();
		for (int i = 0; i < menuItem.Length; i++) 
		{
			ContextMenuItem item = menuItem [i];
			GameObject itemObj = new GameObject ("_item_");
			RectTransform itemRect = itemObj.AddComponent<RectTransform> ();
			itemRect.SetParent (panelRect, false);

			Image image = itemObj.AddComponent<Image> ();
			image.sprite = contextMenuItemSprite;
			image.color = contextMenuItemColor;
			image.type = Image.Type.Sliced;


			// Each row wraps its text in 15 pixels of side padding. With the text's preferred
			// width of 180, a row is about 210 wide, and with the panel's 5-pixel padding the
			// panel is about 220.
			VerticalLayoutGroup itemLayoutGroup = itemObj.AddComponent<VerticalLayoutGroup> ();
		
			itemLayoutGroup.padding = new RectOffset (15, 15, 5, 5);
		

			GameObject textObj = new GameObject ("Text");
			RectTransform textRect = textObj.AddComponent<RectTransform> ();
			textRect.SetParent (itemRect, false);

			UIText text = textObj.AddComponent<UIText> ();
			text.font = contextMenuItemTextFont;
			text.fontSize = 18;
			text.localizationID = item.text;
			text.color = contextMenuItemTextColor;
			text.alignment = TextAnchor.MiddleLeft;

			ContentSizeFitter sizeFitter = textObj.AddComponent<ContentSizeFitter> ();
			sizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
			sizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

			LayoutElement element = textObj.AddComponent<LayoutElement> ();
			element.preferredWidth = 180;


			// Only interactable items get a UIButton, so the buttons array can be shorter than
			// items. buttons[k] belongs to the k-th interactable item, not to items[k].
			if (item.interactable) 
			{
				UIButton button = itemObj.AddComponent<UIButton> ();
				buttons.Add (button);
			}
		}

		ContextMenu menu = contextObject.AddComponent<ContextMenu>();

		menu.panelRT = panelRect;
		menu.items = menuItem;
		menu.buttons = buttons.ToArray ();
		return menu;
	}

	/// <summary>
	/// Input.mousePosition is a Vector3 and is narrowed to its x and y.
	/// </summary>
	public ContextMenu CreateContextMenu(params ContextMenuItem[] menuItem)
	{
		return CreateContextMenu ((Vector2)Input.mousePosition, menuItem);
	}
}
