/*
 * Draws one texture on a unit quad through a MeshRenderer and MeshFilter that Awake adds and hides
 * from the inspector. Texture and color go through a MaterialPropertyBlock, so instances can
 * differ while sharing one material and one static quad mesh. Update, which also runs in the
 * editor, pushes both every frame and uses a white 1x1 texture when none is set.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

using Refugees;

[ExecuteInEditMode]
public class TextureRenderer : MonoBehaviour
{
	[SerializeField]
	Texture texture;

	[SerializeField]
	Color color;

	[SerializeField]
	Material material;

	[HideInInspector, SerializeField]
	MeshRenderer m_renderer;

	[HideInInspector, SerializeField]
	MeshFilter m_meshFilter;

	static Mesh quadMesh;

	MaterialPropertyBlock propertyBlock;

	static Texture2D m_whiteTex;

	static Texture2D whiteTex
	{
		get
		{
			if(m_whiteTex == null)
			{
				m_whiteTex = new Texture2D(1, 1, TextureFormat.RGB24, false);
				m_whiteTex.SetPixels(new Color[] { Color.white });
				m_whiteTex.Apply();
			}
			return m_whiteTex;
		}
	}

	void Awake()
	{
		if (m_renderer == null)
		{
			m_renderer = gameObject.AddComponent<MeshRenderer>();

			m_renderer.hideFlags = HideFlags.HideInInspector;
		}

		if (m_meshFilter == null)
		{
			m_meshFilter = gameObject.AddComponent<MeshFilter>();

			m_meshFilter.hideFlags = HideFlags.HideInInspector;
		}

		if (quadMesh == null)
			quadMesh = MeshGenerator.MakeQuad(1, 1);

		if (texture == null)
			texture = whiteTex;

		m_meshFilter.mesh = quadMesh;

		m_renderer.sharedMaterial = material;
		m_renderer.SetPropertyBlock(propertyBlock);
	}

	/// <summary>
	/// Creates the property block on first use and reapplies the material; it always returns true.
	/// </summary>
	bool Prepare()
	{
		if (propertyBlock == null)
			propertyBlock = new MaterialPropertyBlock();
		
		m_renderer.sharedMaterial = material;

		return true;
	}

	void Update()
	{
		if (!Prepare())
			return;
	
		if (texture == null)
		{
			texture = whiteTex;
		}

		SetTexture(texture);
		SetColor(color);

		m_renderer.SetPropertyBlock(propertyBlock);
	}

	public void SetTexture(Texture texture)
	{
		Prepare();

		// A null texture leaves the block's previous texture in place; Update then swaps in the
		// white texture.
		if(texture != null)
			propertyBlock.SetTexture("_MainTex", texture);
		this.texture = texture;
	}

	public void SetColor(Color color)
	{
		// Relies on the property block that Prepare has already made, through SetTexture or
		// Update.
		propertyBlock.SetColor("_Color", color);
	}

	public void SetNativeSize(float unit = 1f)
	{
		if (texture != null)
		{
				// The scale is pixels divided by unit, with z left at 0: a 256x128 texture with
				// unit 100 gives 2.56 x 1.28.
				var size = new Vector3() 
				{
					x = texture.width / unit,
					y = texture.height / unit
				};

				transform.localScale = size;
		}
	}
}
