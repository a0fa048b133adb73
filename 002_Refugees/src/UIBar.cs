/*
 * Shows the stored value by moving the fill image's anchors inside its parent. Padding is given in
 * normalized anchor units. The bar fills horizontally or vertically, and when mirrored it grows
 * from the right or top.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class UIBar : Refugees.UI.UIBaseBar {
	[System.Serializable]
	public struct Offset
	{
		public float left;
		public float right;
		public float top;
		public float bottom;
	}

	public RectTransform rectTransform;
	public Image fillImage;

	public bool isHorizontal;
	public bool mirrored;

	public Offset padding = new Offset ();

	void Awake()
	{
		// Falls back to this object's own transform, which RequireComponent guarantees is a
		// RectTransform.
		if (rectTransform == null) {
			rectTransform = (RectTransform)transform;
		}
	}

	public override void UpdateBar()
	{
		if (fillImage != null) {
			Vector2 min, max;
			float value = GetValue ();



			// For example, horizontal with 0.1 padding on the left and right at value 0.5 gives
			// max.x = Lerp(0.1, 0.9, 0.5) = 0.5. When mirrored, min.x = Lerp(0.9, 0.1, 0.5) = 0.5
			// instead, and the bar fills from the right.
			if (!mirrored) {
				min = new Vector2 (padding.left, padding.bottom);

				if (isHorizontal) {
					max = new Vector2 (Mathf.Lerp (padding.left, 1f - padding.right, value), 1f - padding.top);
				} else {
					max = new Vector2 (1f - padding.right, Mathf.Lerp (padding.bottom, 1f - padding.top, value));
				}
			} else {
				max = new Vector2 (1f - padding.right, 1f - padding.top);

				if (isHorizontal) {
					min = new Vector2 (Mathf.Lerp (1f - padding.right, padding.left, value), padding.bottom);
				} else {
					min = new Vector2 (padding.left, Mathf.Lerp (1f - padding.top, padding.bottom, value));
				}
			}

			fillImage.rectTransform.anchorMin = min;
			fillImage.rectTransform.anchorMax = max;

		}
	}
}
