/*
 * Spawns and tracks one renderer object per map mark, as a scene-wide instance. Marks are keyed by
 * reference. For each new mark, the prefab named by its prefabPath is loaded and instantiated, the
 * mark is handed to its MapMarkRenderer, and the object is placed at the centre of the mark's
 * tile. Marks already shown are skipped, and RemoveMark destroys a mark's object and drops it from
 * the map.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapMarksRenderer : MonoBehaviour {
	public static MapMarksRenderer instance { get; private set; }

	private Dictionary<MapMark, MapMarkRenderer> spawnedMarks = new Dictionary<MapMark, MapMarkRenderer>();

	// awake
	private void Awake() {
		// The instance is set in Awake, so another component can use it from Start onward; a
		// second copy would replace it.
		instance = this;
	}

	public void ShowMarks(List<MapMark> marks) {
		Map map = Map.GetInstance();

		for (int i = 0; i < marks.Count; ++i) {
			// Null entries are skipped, and marks already spawned are not instantiated again.
			if (marks[i] == null) {
				continue;
			}

			if (!spawnedMarks.ContainsKey(marks[i])) {
				GameObject markGO = Instantiate(Resources.Load<GameObject>(marks[i].prefabPath));

				var markRenderer = markGO.GetComponent<MapMarkRenderer>();
				if (markRenderer != null) {
					markRenderer.mark = marks[i];
				}

				Tile tile = map.GetTileByLocation((Refugees.Common.Types.IntVector2) marks[i].location);
				if (tile == null) {
					continue;
				}

				markGO.transform.position = tile.GetCenterWorld();
				// The entry is added only after the object is placed on a tile.
				spawnedMarks.Add(marks[i], markRenderer);
			}
		}
	}

	public void ShowMark(MapMark mark) {
		Map map = Map.GetInstance();

		if (!spawnedMarks.ContainsKey(mark)) {
			GameObject markGO = Instantiate(Resources.Load<GameObject>(mark.prefabPath));

			var markRenderer = markGO.GetComponent<MapMarkRenderer>();
			if (markRenderer != null) {
				markRenderer.mark = mark;
			}

			Tile tile = map.GetTileByLocation((Refugees.Common.Types.IntVector2) mark.location);
			if (tile == null) {
				return;
			}

			markGO.transform.position = map.GetTileByLocation((Refugees.Common.Types.IntVector2) mark.location).GetCenterWorld();
			spawnedMarks.Add(mark, markRenderer);
		}
	}

	public void RemoveMark(MapMark mark) {
		if (spawnedMarks.ContainsKey(mark)) {
			// Destroying the GameObject also removes its MapMarkRenderer, which unregisters in
			// OnDestroy.
			Destroy(spawnedMarks[mark].gameObject);
			spawnedMarks.Remove(mark);
		}
	}

	// get renderer
	public MapMarkRenderer GetRenderer(MapMark mark) {
		// Throws KeyNotFoundException for a mark that is not currently shown.
		return spawnedMarks[mark];
	}
}
