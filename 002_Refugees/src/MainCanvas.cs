/*
 * Exposes this object's Canvas as a static reference while the component is enabled, and null
 * otherwise.
 */
using UnityEngine;

public class MainCanvas : MonoBehaviour {
	static Canvas instance;

	public static Canvas Instance
	{
		get { return instance; }
	}

	void OnEnable()
	{
		instance = GetComponent<Canvas> ();
	}

	void OnDisable()
	{
		instance = null;
	}
}
