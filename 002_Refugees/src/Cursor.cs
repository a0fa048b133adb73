/*
 * A cursor asset that holds a texture and sets it as the hardware cursor. The hotspot is derived
 * from size and offset.
 */
using UnityEngine;
using Refugees.EditorAttributes;

[System.Serializable]
public class Cursor : ScriptableObject
{
	public Texture2D texture;

	[SerializeField]
	[HideInInspector]
	protected Vector2 m_size;
	[SerializeField]
	[HideInInspector]
	protected Vector2 m_offset;

	[EditInEditor]
	public Vector2 size
	{
		get
		{
			return m_size;
		}
		set
		{
			m_size = value;
		}
	}

	[EditInEditor]
	public Vector2 offset
	{
		get
		{
			return m_offset;
		}
		set
		{
			m_offset = value;
		}
	}

	/// <summary>
	/// Offset is a per-axis fraction of size. For example, size (32,32) with offset (0.5,0.5) puts
	/// the hotspot at (16,16).
	/// </summary>
	public void Setup()
	{
		Vector2 p = new Vector2 (size.x * offset.x, size.y * offset.y);

		UnityEngine.Cursor.SetCursor (texture, p, CursorMode.Auto);
	}
}
