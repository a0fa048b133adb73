using UnityEngine;

namespace Refugees.Extensions
{
	public static class GameObjectExtension
	{
		/// Returns a component and automatically creates one if it is
		/// missing.
		public static T Component<T>(this GameObject go) where T : Component
		{
			var component = go.GetComponent<T>();
			if (component == null)
				component = go.AddComponent<T>();
			return component;
		}
	}
}
