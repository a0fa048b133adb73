/*
 * Renders targetCamera into its own screen-sized texture every Update, restoring the camera's
 * previous target afterward. OnPostRender blits that texture to the screen through material.
 * canRender carries the result of the last Update check, so the blit is skipped while the camera
 * or material is missing.
 */
using UnityEngine;

namespace Refugees.Game.Rendering
{
	[ExecuteInEditMode]
	public class CameraOverlayRenderer : PostProcessEffect{
		public UnityEngine.Camera targetCamera;
		public Material material;

		public RenderTexture renderTexture;

		private bool canRender;

		protected virtual void Start()
		{
			if( targetCamera == null )
			{
				targetCamera = UnityEngine.Camera.main;
			}
		}

		void Update()
		{
			OnUpdate();
		}

		/// <summary>
		/// Virtual; returns false and disables the blit when targetCamera or material is unset.
		/// </summary>
		protected virtual bool OnUpdate()
		{
			if( targetCamera == null )
			{
				canRender = false;
				return false;
			}
			if( material == null )
			{
				canRender = false;
				return false;
			}
			if( renderTexture == null )
			{
				renderTexture = new RenderTexture(Screen.width, Screen.height, 0);
			}

			canRender = true;
			RenderTexture prevRT = targetCamera.targetTexture;
			
			targetCamera.targetTexture = renderTexture;
			targetCamera.Render ();

			targetCamera.targetTexture = prevRT;

			return true;
		}

		public void OnPostRender () {
			if( !canRender ) return;
			Graphics.Blit(renderTexture, null, material);
		}
	}
}
