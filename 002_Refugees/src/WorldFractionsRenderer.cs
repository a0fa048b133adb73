/*
 * Draws the area held by the first conquest fraction as red hexagons over the world map, and on
 * each NEW_DAY world event adds those it newly holds. A pool of hexagon mesh renderers is kept
 * under a root object. Each update activates the renderers for the fraction's locations added
 * since the last update and fades them in from transparent. Every frame the camera renders just
 * the target layers into a texture, which is blitted after the normal render through the effect
 * material. Awake must run before Start, because UpdateMeshes uses the mesh, blocks and root it
 * creates.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Refugees.Common.Types;
using Refugees.Game;

[RequireComponent(typeof(Camera))]
public class WorldFractionsRenderer : MonoBehaviour, Refugees.Common.Abstract.IListener {
	private Camera m_camera;

	public HexagonMap map;

	public Material effectMaterial;
	public Material colorMaterial;

	public RenderTexture rt;

	public LayerMask targetLayers;

	private Mesh mesh;

	/// <summary>
	/// activeRenderersStart counts the locations already shown. Renderer i shows location i, so new
	/// locations are taken from this index on.
	/// </summary>
	private int activeRenderersStart = 0;
	private int activeRenderersCount = 0;

	private MaterialPropertyBlock tilesMaterialBlock;
	/// <summary>
	/// One shared block is changed in place by every fade, while tilesMaterialBlock holds the final
	/// solid red.
	/// </summary>
	private MaterialPropertyBlock newTilesMaterialBlock;

	private Transform root;

	public float scaleMult = 1;

	private List<MeshRenderer> allRenderers = new List<MeshRenderer>();

	// awake
	private void Awake() {
		// camera
		m_camera = GetComponent<Camera>();

		// rt
		rt = new RenderTexture(Screen.width, Screen.height, 0);

		// root
		root = new GameObject("_worldfractions_").transform;

		// tiles color
		tilesMaterialBlock = new MaterialPropertyBlock();
		tilesMaterialBlock.SetColor("_Color", Color.red);

		// new tiles color - invisible
		newTilesMaterialBlock = new MaterialPropertyBlock();
	}

	// onenable
	private void OnEnable() {
		MessageSystem.RegisterListener(Refugees.Game.EVENT_GROUPS.WORLD_EVENT_GROUP, this);
	}

	// start
	private void Start() {
		UpdateMeshes();
	}

	// ondisable
	private void OnDisable() {
		MessageSystem.UnregisterListener(Refugees.Game.EVENT_GROUPS.WORLD_EVENT_GROUP, this);
	}

	// allocates renderers
	private void AllocateRenderers(int size) {
		// New renderers start inactive and with the empty block, and they share a single mesh and
		// material.
		for (int i = 0; i < size; i++) {
			var gameObject = new GameObject("fract");
			gameObject.SetActive(false);
			gameObject.transform.SetParent(root, true);
			gameObject.transform.localScale = Vector3.one * scaleMult;
			// This layer has to be among targetLayers for the hexagons to reach the texture.
			gameObject.layer = LayerMask.NameToLayer("WorldFractions");

			var meshFilter = gameObject.AddComponent<MeshFilter>();
			meshFilter.sharedMesh = mesh;
			var meshRenderer = gameObject.AddComponent<MeshRenderer>();
			meshRenderer.sharedMaterial = colorMaterial;
			meshRenderer.SetPropertyBlock(newTilesMaterialBlock);

			allRenderers.Add(meshRenderer);
		}
	}

	// update meshes
	private void UpdateMeshes() {
		// On an early return, activeRenderersStart keeps its value, so the next day adds on from
		// the same point.
		activeRenderersCount = 0;

		var w = RefugeesGame.GetWorld();
		if (w == null) {
			return;
		}

		if (mesh == null) {
			mesh = HexMaker.MakeHexagonMesh(Vector3.zero);
		}

		var conquere = w.conquere;
		if (conquere == null || conquere.fractions == null || conquere.fractions.Length == 0) {
			return;
		}

		// Only the first fraction is drawn.
		var fraction = conquere.fractions[0];

		var maxLocations = fraction.GetMaxLocationsAmount();
		// The pool grows to the fraction's maximum size, so it covers every index the loop uses as
		// long as locations stay within that maximum.
		if (allRenderers.Count < maxLocations) {
			AllocateRenderers(maxLocations - allRenderers.Count);
		}

		var activeRenderersSize = fraction.locations.Count;

		// Only locations from activeRenderersStart on are placed, so earlier entries must keep
		// their positions in the list.
		for (int i = activeRenderersStart; i < fraction.locations.Count; i++) {
			IntVector2 location = fraction.locations[i];

			Vector3 pos = map.GetTileByLocation(location).transform.position;
			pos.y += 0.1f;

			// Shifts by half the scale change, e.g. scaleMult 1.2 moves x and z by 0.1. The same
			// shift applies for 0.8.
			pos.x -= Mathf.Abs(scaleMult - 1) / 2;
			pos.z -= Mathf.Abs(scaleMult - 1) / 2;

			// Turns the flat mesh to face the top-down camera.
			Vector3 rot = new Vector3(90, 0, 0);

			MeshRenderer renderer = allRenderers[i];

			renderer.gameObject.SetActive(true);
			renderer.transform.position = pos;
			renderer.transform.eulerAngles = rot;
		}

		// With start 3 and 5 locations, 2 renderers (indices 3 and 4) fade in, and start becomes
		// 5.
		activeRenderersCount = activeRenderersSize - activeRenderersStart;

		StartCoroutine(_fade(allRenderers.GetRange(activeRenderersStart, activeRenderersCount)));
		activeRenderersStart += activeRenderersCount;
	}

	private IEnumerator _fade(List<MeshRenderer> newRenderers) {
		// The fade lasts one second: alpha rises from 0 toward 1, then each renderer switches to
		// the solid red block.
		float f = 1f;
		float t = 0;
		Color col = new Color(1, 0, 0, 0);
		while (t < f) {
			float p = t / f;
			col.a = p;
			newTilesMaterialBlock.SetColor("_Color", col);
			foreach (var renderer in newRenderers) {
				renderer.SetPropertyBlock(newTilesMaterialBlock);
			}
			t += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}

		foreach (var renderer in newRenderers) {
			renderer.SetPropertyBlock(tilesMaterialBlock);
		}
	}

	// update
	private void Update() {
		// The camera is rendered an extra time into the texture, then restored so its own render
		// is unchanged.
		LayerMask oldMask = m_camera.cullingMask;

		m_camera.targetTexture = rt;
		m_camera.cullingMask = targetLayers;
		m_camera.Render();

		m_camera.targetTexture = null;
		m_camera.cullingMask = oldMask;
	}

	// postrender
	private void OnPostRender() {
		Graphics.Blit(rt, null, effectMaterial);
	}

	// notify
	public void OnNotify(Refugees.Common.Events.EventID ev) {
		if (ev == Refugees.Game.EVENTS.NEW_DAY) {
			UpdateMeshes();
		}
	}
}
