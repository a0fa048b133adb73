/*
 * Shows one map mark on the world map. It tints its renderer and gives it the mark's sprite
 * texture, and it is shown only while the fog of war reports the mark's tile as empty. It checks
 * this again on start and on each MAP_UPDATE world event. When the mouse hovers over it, it shows
 * the mark's info text and runs a scale-up coroutine, which waits until the mouse leaves and then
 * scales back down. The mark is set by MapMarksRenderer after instantiation, before Start runs.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class MapMarkRenderer : MonoBehaviour, Refugees.Common.Abstract.IListener {
	public Renderer renderer;

	[System.NonSerialized]
	public MapMark mark;

	public Color activeColor;
	public Vector3 baseScale = Vector3.one;
	public Vector3 maxScale = new Vector3(1.3f, 1.3f, 1.3f);

	public LTextMesh text;

	protected bool mouseOver = false;

	private MaterialPropertyBlock propertyBlock;

	private FogOfWar fow = null;

	// start
	protected virtual void Start() {
		// The fog instance is cached before UpdateVisibility needs it; if it is null, the mark is
		// always hidden.
		fow = FogOfWar.GetInstance();

		UpdateMark();
		MessageSystem.RegisterListener(Refugees.Game.EVENT_GROUPS.WORLD_EVENT_GROUP, this);
		UpdateVisibility();
	}

	public void UpdateMark() {
		if (renderer == null) {
			return;
		}

		if (propertyBlock == null) {
			// The block is created once and seeded from the renderer's current block, so
			// properties that are already set there are kept.
			propertyBlock = new MaterialPropertyBlock();
			renderer.GetPropertyBlock(propertyBlock);
		}

		propertyBlock.SetColor("_Color", activeColor);
		// Without a sprite, only the colour is set, and the material's own texture stays.
		if (mark != null && mark.sprite != null && mark.sprite.sprite != null) {
			Sprite sprite = (Sprite) mark.sprite;
			propertyBlock.SetTexture("_MainTex", sprite.texture);
		}
		renderer.SetPropertyBlock(propertyBlock);
	}

	// destroy
	protected virtual void OnDestroy() {
		MessageSystem.UnregisterListener(Refugees.Game.EVENT_GROUPS.WORLD_EVENT_GROUP, this);
	}

	// mouse enter
	protected virtual void OnMouseEnter() {
		// When the UI pointer already hovers UI elements, the mark ignores the enter, so nothing
		// behind the UI highlights.
		Refugees.UI.StandaloneInput input = Refugees.UI.StandaloneInput.instance;
		if (input != null) {
			UnityEngine.EventSystems.PointerEventData pointerData = input.GetPointerData();
			if (pointerData != null) {
				if (pointerData.hovered != null) {
					if (pointerData.hovered.Count != 0) {
						return;
					}
				}
			}
		}

		if (text != null && mark != null && mark.showInfo) {
			text.SetText(mark.info);
			text.gameObject.SetActive(true);
		}

		mouseOver = true;

		// mouseOver must be set before the coroutine starts, because _highlight waits on it to
		// scale back.
		StartCoroutine(_highlight());
	}

	// mouse exit
	protected virtual void OnMouseExit() {
		mouseOver = false;

		if (text != null) {
			text.gameObject.SetActive(false);
		}
	}

	// can render
	public virtual void UpdateVisibility() {
		// Shows the mark only while the fog reports its tile empty, refreshing its look first.
		// Otherwise it deactivates the object and stops its coroutines, which cannot run on an
		// inactive object.
		if (mark == null) {
			return;
		}

		// is empty
		if (fow != null && fow.IsEmpty((Refugees.Common.Types.IntVector2) mark.location)) {
			UpdateMark();
			if (!gameObject.activeInHierarchy) {
				gameObject.SetActive(true);
			}
		} else {
			if (gameObject.activeInHierarchy) {
				StopAllCoroutines();
				gameObject.SetActive(false);
			}
		}
	}

	public virtual void OnNotify(Refugees.Common.Events.EventID ev) {
		if (ev == Refugees.Game.EVENTS.MAP_UPDATE) {
			UpdateVisibility();
		}
	}

	/// <summary>
	/// Interpolates by elapsed time over a fraction of the duration. The loop ends once the timer
	/// reaches time, so the last scale set may fall just short of to.
	/// </summary>
	private IEnumerator _scale(Vector3 from, Vector3 to, float time) {
		float timer = 0;
		while (timer < time) {
			transform.localScale = Vector3.Lerp(from, to, timer / time);
			timer += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Scales up over half a second, holds while the mouse stays over the mark, then scales back
	/// over half a second.
	/// </summary>
	private IEnumerator _highlight() {
		yield return StartCoroutine(_scale(baseScale, maxScale, 0.5f));
		while (mouseOver) {
			yield return new WaitForEndOfFrame();
		}
		yield return StartCoroutine(_scale(maxScale, baseScale, 0.5f));
	}
}
