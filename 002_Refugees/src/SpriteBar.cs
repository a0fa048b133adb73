/*
 * Shows a value by interpolating a transform's local scale between two bounds.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SpriteBar : MonoBehaviour {
	public Transform bar;

	public Vector3 minScale = Vector3.zero;
	public Vector3 maxScale = Vector3.one;

	/// <summary>
	/// Vector3.Lerp clamps val to 0..1, so for example 0.5 gives the midpoint scale.
	/// </summary>
	public void SetValue(float val)
	{
		bar.transform.localScale = Vector3.Lerp (minScale, maxScale, val);
	}
}
