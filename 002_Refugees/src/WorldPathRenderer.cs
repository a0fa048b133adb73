/*
 * Draws a planned path on the world map. A billboarded line runs through the path's tiles, an end
 * marker sits on the last tile and a small point marker sits on each earlier tile. Markers on
 * tiles the fog of war does not report empty are tinted with the fog colour. The markers use
 * Graphics.DrawMesh, so the DrawPath overloads draw only for the current frame. UpdateLineRenderer
 * sets the line's vertices when the path changes, and Start must run before any other call, since
 * it creates the line renderer, the quads and the property blocks.
 */
using UnityEngine;
using Refugees.Game.Controllers;
using Refugees.Pathfinding;

public class WorldPathRenderer : MonoBehaviour {
	/// <summary>
	/// Every point is raised 75 units so the path draws above the map.
	/// </summary>
	private static Vector3 offset = new Vector3(0, 75, 0);

	public Material pathLineMaterial;
	public Material pathMaterial;

	public Color pathLineColor;

	public Texture pathStartTexture;
	public Texture pathEndTexture;
	public Texture pathPointTexture;

	public float pathStartSize = 0.5f;
	public float pathEndSize = 0.7f;
	public float pathPointSize = 0.25f;

	private MaterialPropertyBlock pathStartPropertyBlock;
	private MaterialPropertyBlock pathEndPropertyBlock;
	private MaterialPropertyBlock pathPointPropertyBlock;

	private GRLineRenderer lineRenderer;

	private Mesh pathStartMesh;
	private Mesh pathEndMesh;
	private Mesh pathPointMesh;

	/// <summary>
	/// Colour for markers and line segments on tiles the fog does not report empty.
	/// </summary>
	private static Color _fog_overlay_color = new Color(1, 0, 0, 1);

	// start
	private void Start() {
		pathStartPropertyBlock = new MaterialPropertyBlock();
		pathEndPropertyBlock = new MaterialPropertyBlock();
		pathPointPropertyBlock = new MaterialPropertyBlock();


		if (lineRenderer == null) {
			// The line renderer lives on its own GameObject, which OnDestroy destroys.
			lineRenderer = new GameObject(string.Format("{0}_{1}", name, "lineRenderer")).AddComponent<GRLineRenderer>();
			lineRenderer.cam = Camera.main;
			lineRenderer.Billboarding = true;
			lineRenderer.UpdateOnChange = true;
			lineRenderer.SetWidth(0.25f);
			lineRenderer.lineMaterial = pathLineMaterial;
		}

		// path start mesh
		pathStartMesh = MeshGenerator.MakeQuad(pathStartSize, pathStartSize);
		// The blocks created earlier in Start are replaced here, so only these ones are used.
		pathStartPropertyBlock = new MaterialPropertyBlock();
		pathStartPropertyBlock.SetTexture("_MainTex", pathStartTexture);

		// path end mesh
		pathEndMesh = MeshGenerator.MakeQuad(pathEndSize, pathEndSize);
		pathEndPropertyBlock = new MaterialPropertyBlock();
		pathEndPropertyBlock.SetTexture("_MainTex", pathEndTexture);

		// path point mesh
		pathPointMesh = MeshGenerator.MakeQuad(pathPointSize, pathPointSize);
		pathPointPropertyBlock = new MaterialPropertyBlock();
		pathPointPropertyBlock.SetTexture("_MainTex", pathPointTexture);
		pathPointPropertyBlock.SetColor("_Color", pathLineColor);
	}

	// draw path
	public void DrawPath(Refugees.Pathfinding.Path path) {
		// path is tested as a bool, so a null path draws nothing.
		if (path && path.Count > 0) {
			FogOfWar FOW = FogOfWar.GetInstance();

			if (FOW != null && !FOW.IsEmpty(path.GetLastPoint().location)) {
				pathEndPropertyBlock.SetColor("_Color", _fog_overlay_color);
			} else {
				pathEndPropertyBlock.SetColor("_Color", pathLineColor);
			}

			// Subtracting half the size in x and z moves the quad's corner so the quad is centred
			// on the tile, and -0.1 in y lifts it 0.1. The rotation lays the quad flat.
			Graphics.DrawMesh(pathEndMesh, path.GetLastPoint().GetCenterWorld() - new Vector3(pathEndSize / 2, -0.1f, pathEndSize / 2) + offset, Quaternion.Euler(90, 0, 0), pathMaterial, 0, Camera.main, 0, pathEndPropertyBlock);
			// The loop stops before the last point, which already has the end marker.
			for (int i = 0; i < path.Count - 1; ++i) {
				if (FOW != null && !FOW.IsEmpty(path[i].location)) {
					pathPointPropertyBlock.SetColor("_Color", _fog_overlay_color);
				} else {
					pathPointPropertyBlock.SetColor("_Color", pathLineColor);
				}
				Graphics.DrawMesh(pathPointMesh, path[i].GetCenterWorld() - new Vector3(pathPointSize / 2, -0.1f, pathPointSize / 2) + offset, Quaternion.Euler(90, 0, 0), pathMaterial, 0, Camera.main, 0, pathPointPropertyBlock);
			}
		}
	}

	// draw path
	public void DrawPath(WorldPG group, Refugees.Pathfinding.Path path) {
		// Moves the line's first vertex to the group's current position, so the line starts at the
		// moving group rather than at its start tile.
		if (group != null && lineRenderer.Points.Length != 0) {
			lineRenderer.SetPosition(0, group.transform.position + offset);
		}

		DrawPath(path);
	}

	public void DrawPath(Vector3 start, Vector3 end, Refugees.Pathfinding.Path path) {
		// A missing or empty path returns without drawing; immediate-mode meshes must be drawn every frame.
		if (!path || path.Count == 0) {
			return;
		}

		// The first and last line vertices are set to the given start and end.
		lineRenderer.SetPosition(0, start + offset);

		FogOfWar FOW = FogOfWar.GetInstance();

		if (FOW != null && !FOW.IsEmpty(path.GetLastPoint().location)) {
			pathEndPropertyBlock.SetColor("_Color", _fog_overlay_color);
		} else {
			pathEndPropertyBlock.SetColor("_Color", pathLineColor);
		}

		// The end marker is placed at end rather than at the last path point.
		Graphics.DrawMesh(pathEndMesh, end - new Vector3(pathEndSize / 2, -0.1f, pathEndSize / 2) + offset, Quaternion.Euler(90, 0, 0), pathMaterial, 0, Camera.main, 0, pathEndPropertyBlock);
		for (int i = 0; i < path.Count - 1; ++i) {
			if (FOW != null && !FOW.IsEmpty(path[i].location)) {
				pathPointPropertyBlock.SetColor("_Color", _fog_overlay_color);
			} else {
				pathPointPropertyBlock.SetColor("_Color", pathLineColor);
			}
			Graphics.DrawMesh(pathPointMesh, path[i].GetCenterWorld() - new Vector3(pathPointSize / 2, -0.1f, pathPointSize / 2) + offset, Quaternion.Euler(90, 0, 0), pathMaterial, 0, Camera.main, 0, pathPointPropertyBlock);
		}

		lineRenderer.SetPosition(lineRenderer.Points.Length - 1, end + offset);
	}

	public void UpdateLineRenderer(Tile startTile, Refugees.Pathfinding.Path path) {
		// The line gets one vertex for the start tile plus one per path point, e.g. 3 points give
		// 4 vertices.
		lineRenderer.SetVertexCount(path.Points.Length + 1);
		lineRenderer.SetPosition(0, startTile.GetCenterWorld() + offset);
		var fog = FogOfWar.GetInstance();

		for (int i = 0; i < path.Points.Length; ++i) {
			lineRenderer.SetPosition(i + 1, path.Points[i].GetCenterWorld() + offset);
			Color realColor = pathLineColor;
			if (fog != null && !fog.IsEmpty(path.Points[i].location)) {
				realColor = _fog_overlay_color;
			}
			// Segments on tiles with a walk cost above 1 get alpha 0, and the rest get alpha 1.
			if (path[i].GetWalkCost() > 1) {
				realColor.a = 0;
			} else {
				realColor.a = 1;
			}
			lineRenderer.SetColors(i, realColor);
		}

		// The end marker is reset to the line colour; the next DrawPath call sets it by fog again.
		pathEndPropertyBlock.SetColor("_Color", pathLineColor);
	}

	// ondestroy
	private void OnDestroy() {
		if (lineRenderer != null) {
			Destroy(lineRenderer.gameObject);
		}
	}
}
