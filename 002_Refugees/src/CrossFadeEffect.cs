/*
 * Blends a second camera's view over this camera's image. On each rendered frame camera2 draws
 * into a screen-sized render texture, and a shader loaded from Resources mixes that texture with
 * the source image by alpha.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CrossFadeEffect : MonoBehaviour 
{
	public Camera camera1;
	public Camera camera2;
	
	[Range(0, 1)]
	public float alpha;
	
	private Material material;
	private RenderTexture rt;
	
	/// <summary>
	/// Creates the material on the first call, then reports whether it still doesn't exist.
	/// </summary>
	bool IsMaterialMissing()
	{
		if( material == null )
		{
			material = new Material( Resources.Load<Shader>("Shaders/CrossFadeShader") );
		}
		
		return material == null;
	}
	
	public void OnRenderImage (RenderTexture source, RenderTexture destination)
	{
		// IsMaterialMissing returns true only when no material exists, so a true result skips the
		// effect.
		if( camera1 == null || camera2 == null || IsMaterialMissing() )
		{
			return;
		}
		if( rt == null )
		{
			// Created once at the screen size of that frame; later resolution changes keep the old
			// size.
			rt = new RenderTexture(Screen.width, Screen.height, 8);
		}
		
		camera2.targetTexture = rt;
		camera2.RenderDontRestore();
		
		material.SetTexture("_SecondTexture", rt);
		material.SetFloat("_CrossFadeAmount", alpha);

		Graphics.Blit (source, destination, material);
	}
	
	void OnDestroy()
	{
		// Clears both cameras' target textures so they draw to the screen again.
		if( camera1 != null )
		{
			camera1.targetTexture = null;	
		}
		if( camera2 != null )
		{
			camera2.targetTexture = null;
		}
	}
}
