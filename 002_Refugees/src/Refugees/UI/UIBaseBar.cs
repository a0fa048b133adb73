/*
 * An abstract bar that stores a fill value and asks the subclass to redraw through UpdateBar.
 */
using UnityEngine;

namespace Refugees.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class UIBaseBar : MonoBehaviour {

		[SerializeField]
		[Range(0, 1)]
		private float m_value;

		#region Functions

		public abstract void UpdateBar ();

		/// <summary>
		/// Range limits only the inspector, and SetValue passes any value through unclamped.
		/// </summary>
		public virtual void SetValue(float val)
		{
			m_value = val;
			UpdateBar ();
		}

		public float GetValue()
		{
			return m_value;
		}

		#endregion
	}
}
