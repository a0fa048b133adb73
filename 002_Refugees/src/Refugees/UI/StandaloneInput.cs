/*
 * An input module that creates itself at startup, persists across scenes and registers itself as
 * the static instance while enabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;


namespace Refugees.UI
{
	public class StandaloneInput : StandaloneInputModule
	{
		public static StandaloneInput instance
		{
			get; private set;
		}

		/// <summary>
		/// Runs once when the game starts and creates the module only if none is enabled yet.
		/// </summary>
		[RuntimeInitializeOnLoadMethod]
		static void Init()
		{
			if (instance == null) {
				GameObject obj = new GameObject ("_standaloneinput_");
				obj.AddComponent <StandaloneInput>();
				DontDestroyOnLoad (obj);
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable ();
			instance = this;
		}

		protected override void OnDisable()
		{
			base.OnDisable ();
			// Clears the static instance only if it still points here, so a newer instance is not
			// unset.
			if (instance == this) {
				instance = null;
			}
		}

		PointerEventData _lastPED;

		/// <summary>
		/// Caches the pointer data for the left mouse pointer (id -1) each GUI event, for
		/// GetPointerData to return.
		/// </summary>
		void OnGUI()
		{
			_lastPED = GetLastPointerEventData (-1);
		}

		public PointerEventData GetPointerData()
		{
			return _lastPED;
		}
	}
}
