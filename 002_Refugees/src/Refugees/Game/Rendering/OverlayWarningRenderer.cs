/*
 * Pulses a camera overlay between two colours. On each update, the colour is eased between colorA
 * and colorB in a cycle that repeats every duration seconds. It is then scaled by power and set on
 * the material before the base update runs.
 */
using UnityEngine;

namespace Refugees.Game.Rendering {
	[ExecuteInEditMode]
	public class OverlayWarningRenderer : CameraOverlayRenderer {
		public Color colorA = new Color(0, 0, 0, 0);
		public Color colorB = new Color(1, 0, 0, 1);

		public float power = 1.0f;
		public float duration = 1.0f;

		private Color _color;
		private float _startTime = 0.0f;

		protected override void Start() {
			base.Start();
			RestartTimer();
		}

		public void RestartTimer() {
			// Restarting sets the phase to colorA-side zero.
			_startTime = Time.time;
		}

		protected override bool OnUpdate() {
			float d = Time.time - _startTime;
			// a runs 0→1→0 every duration: with duration 1, d = 0.5 gives a = 1, and d = 1 gives a
			// = 0.
			float a = Mathf.Abs(Mathf.Sin(d / duration * Mathf.PI));
			float s = AMath.EasingCurves.easeInOutSine(1, 0, a);

			// Multiplying by power also scales alpha.
			_color = Color.Lerp(colorA, colorB, s) * power;
			material.color = _color;

			if (base.OnUpdate()) {
				return true;
			}

			return false;
		}
	}
}
