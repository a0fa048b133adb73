/*
 * Assigns one material to a list of UI graphics and lets callers change that material's
 * properties, so every graphic using it follows. Start can also collect all child graphics before
 * the assignment.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Refugees.EditorAttributes;

[ExecuteInEditMode]
public class UIMaterialAdjuster : MonoBehaviour
{
    public Material m_material;
    public List<Graphic> m_graphics = new List<Graphic>();

    public bool loadOnStart;

	// Use this for initialization
	void Start () 
	{
        // Appends to the inspector list rather than replacing it.
        if (loadOnStart)
            m_graphics.AddRange(GetComponentsInChildren<Graphic>());
        UpdateGraphics(); 
	}
		
    public void SetColor(string id, Color color)
    {
        m_material.color = color;
    }

    public void SetFloat(string id, float val)
    {
        // Sets a shader float by property name on the shared material.
        m_material.SetFloat(id, val);
    }

    /// <summary>
    /// Must be called again after the list or the material reference changes, because assignment
    /// happens only here.
    /// </summary>
    public void UpdateGraphics()
    {
        foreach (Graphic g in m_graphics)
            g.material = m_material;
    }
}
