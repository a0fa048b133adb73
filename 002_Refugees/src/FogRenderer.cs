/*
 * Draws a fog overlay for the attached camera. Each frame the camera is rendered once more, into a
 * texture, with only the target layers; after the normal render, that texture is blitted to the
 * screen through the fog material. The material gets the colour and an offset taken from the
 * camera's position. Start must run first, because nothing is drawn until the camera is cached.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class FogRenderer : MonoBehaviour {
	private Camera m_camera;

	public LayerMask targetLayers;

	public Color color;
	public Material material;

	public RenderTexture rt;

	// start
	private void Start() {
		m_camera = GetComponent<Camera>();

		ResetRT();
	}

	/// <summary>
	/// Rendering needs a material, a texture and a cached camera.
	/// </summary>
	private bool CanRender() {
		if (material == null) {
			return false;
		}

		if (rt == null) {
			// A missing texture is created at screen size with a 16-bit depth buffer, and false is
			// returned, so drawing starts on the next frame.
			rt = new RenderTexture(Screen.width, Screen.height, 16);
			return false;
		}

		if (m_camera == null) {
			return false;
		}

		return true;
	}

	private void Update() {
		if (!CanRender()) {
			return;
		}

		if (rt != null) {
			// Release frees the texture's GPU memory, and Unity creates it again when the camera
			// renders into it.
			rt.Release();
		}

		LayerMask oldMask = m_camera.cullingMask;

		m_camera.targetTexture = rt;
		m_camera.cullingMask = targetLayers;
		m_camera.Render();

		// The camera is put back to screen output with its own culling mask, so its normal render
		// is unchanged.
		m_camera.targetTexture = null;
		m_camera.cullingMask = oldMask;
	}

	// postrender
	public void OnPostRender() {
		if (CanRender()) {
			// The offset is the camera position in units of the orthographic size: x is divided by
			// 1.5×size and z by size. With size 10 and position (30, _, 20), x = 2 and z = 2.
			float x = transform.position.x / (m_camera.orthographicSize + m_camera.orthographicSize / 2.0f);
			float z = transform.position.z / (m_camera.orthographicSize);

			Vector4 vec = new Vector4(x, z, 0, 0);

			material.SetVector("_CameraOffset", vec);
			material.SetColor("_Color", color);

			Graphics.Blit(rt, null, material);
		}
	}

	public void ResetRT() {
		// Replaces the texture at the current screen size with an 8-bit depth buffer; the old
		// texture is not destroyed here.
		rt = new RenderTexture(Screen.width, Screen.height, 8);
	}

	// ondestroy
	private void OnDestroy() {
		if (rt != null) {
			Destroy(rt);
		}
	}
}
