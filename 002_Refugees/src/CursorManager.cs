/*
 * Keeps the active Cursor asset on a lazily created object that survives scene loads.
 */
using UnityEngine;

public sealed class CursorManager : MonoBehaviour {

	static CursorManager instance;

	public Cursor cursor;

	void Awake()
	{
		if (instance != null && instance != this) {
			Destroy (instance);
		}
	}

	/// <summary>
	/// Creates the holder object on first use, then records the cursor and applies it immediately.
	/// </summary>
	public static void SetCursor(Cursor cursor)
	{
		if(instance == null)
		{
			GameObject go = new GameObject("cursor");
			instance = go.AddComponent<CursorManager> ();

			DontDestroyOnLoad (go);
		}

		instance.cursor = cursor;
		cursor.Setup ();
	}

	/// <summary>
	/// Returns null until SetCursor has been called.
	/// </summary>
	public static Cursor GetCursor()
	{
		if(instance == null)
		{
			return null;
		}
		return instance.cursor;
	}
}
