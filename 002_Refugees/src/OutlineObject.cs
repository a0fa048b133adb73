#define USE_PROPERTIES

using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
[RequireComponent(typeof(Renderer))]
public class OutlineObject : MonoBehaviour
{
	private static Dictionary<GameObject, OutlineObject> outlineObjects = new Dictionary<GameObject, OutlineObject>();
	private static Dictionary<GameObject, List<Color>> outlineColors = new Dictionary<GameObject, List<Color>>();
	public static void StartOutline(GameObject go, Color color)
	{
		OutlineObject obj;
		if (outlineObjects.ContainsKey(go))
		{
			obj = outlineObjects[go];
		}
		else
		{
			obj = go.AddComponent<OutlineObject>();
			outlineObjects.Add(go, obj);
			outlineColors.Add(go, new List<Color>());
		}
		outlineColors[go].Add(color);
		obj.color = color;
	}

	public static void StopOutline(GameObject go)
	{
		if (!outlineObjects.ContainsKey(go)) return;
		outlineColors[go].RemoveAt(outlineColors[go].Count - 1);
		if (outlineColors[go].Count == 0)
		{
			Destroy(outlineObjects[go]);
			outlineObjects.Remove(go);
			outlineColors.Remove(go);
		}
		else
		{
			outlineObjects[go].color = outlineColors[go][outlineColors[go].Count - 1];
		}
	}
	#region Editor
	void OnEnable()
	{
		OutlineRenderer.objects.Add(this);
	}

	void OnDisable()
	{
		OutlineRenderer.objects.Remove(this);
	}

	void Awake()
	{
		renderer = GetComponent<Renderer>();
	}
	#endregion
	#region runtime
	#if USE_PROPERTIES
	MaterialPropertyBlock m_block;
	#endif
	int m_layer;
	int m_renderLayer;

	Material m_material;
	public new Renderer renderer;
	public Color color;

	internal void OnOutlinePreRender(int renderLayer, Material mat)
	{
		m_renderLayer = renderLayer;
		m_layer = gameObject.layer;
		m_material = renderer.sharedMaterial;
		#if USE_PROPERTIES
		m_block = new MaterialPropertyBlock();
		renderer.GetPropertyBlock(m_block);
		#endif
		gameObject.layer = m_renderLayer;
		renderer.sharedMaterial = mat;
		#if USE_PROPERTIES
		MaterialPropertyBlock block = new MaterialPropertyBlock();
		block.SetColor("_Color", color);
		Texture texture = m_material.GetTexture("_MainTex");
		if (texture != null) {
			block.SetTexture("_MainTex", texture);
		}
		renderer.SetPropertyBlock(block);
		#endif
	}

	internal void OnOutlinePostRender()
	{
		gameObject.layer = m_layer;
		renderer.sharedMaterial = m_material;
		#if USE_PROPERTIES
		renderer.SetPropertyBlock(m_block);
		#endif
	}
	#endregion
}
