/*
 * A map mark for a metro point that switches between open, highlighted and locked sprites and
 * colours. It compares its own location with the player group's path and current tile. Besides
 * MAP_UPDATE, it reacts to the player's move and path-change events and to mouse enter and exit,
 * which all run UpdateVisibility.
 */
using UnityEngine;

public class MetroMarkRenderer : MapMarkRenderer {
	public Refugees.Common.Types.IntVector2 location;

	public Sprite openSprite;
	public Color openColor = Color.white;

	public Sprite lockedSprite;
	public Color lockedColor = Color.grey;

	public Sprite highligtSprite;
	public Color highlightColor = Color.red;

	public SpriteRenderer spriteRenderer;

	/// <summary>
	/// Once the player has stood on this location, the flag stays set for the life of the object.
	/// </summary>
	private bool _beenCovered = false;

	public override void OnNotify(Refugees.Common.Events.EventID ev) {
		base.OnNotify(ev);

		if (ev == Refugees.Game.EVENTS.PLAYER_MOVE ||
			ev == Refugees.Game.EVENTS.PLAYER_MOVED ||
			ev == Refugees.Game.EVENTS.PLAYER_PATH_CHANGED) {

			UpdateVisibility();
		}
	}

	public override void UpdateVisibility() {
		// The base call first shows or hides the mark by fog, and then the state below picks the
		// sprite.
		base.UpdateVisibility();

		bool isOnPath;
		bool isCovered;
		IsOnPath(out isOnPath, out isCovered);

		// The priority is hover, then on the planned path, then visited, then open. A visited mark
		// on the current path is still highlighted.
		if (mouseOver) {
			SetAsHighlight();
		} else if (isOnPath) {
			SetAsHighlight();
			if (isCovered) {
				_beenCovered = true;
			}
		} else if (_beenCovered) {
			SetAsLocked();
		} else {
			SetAsOpen();
		}
	}

	/// <summary>
	/// Both results stay false when there is no manager or controller for the player group.
	/// </summary>
	private void IsOnPath(out bool isOnPath, out bool isCovered) {
		isOnPath = false;
		isCovered = false;

		var manager = Refugees.Game.Controllers.WorldPGManager.instance;
		if (manager != null) {
			var controller = manager.GetController(Refugees.Game.RefugeesGame.GetPlayerGroup().InstanceID);
			if (controller != null) {
				var wpg = controller.groupComponent;
				// path is tested as a bool, so a missing path counts as not on the path.
				if (wpg.path && wpg.path.Count > 0 && wpg.path.ContainsLocation(location.x, location.y)) {
					isOnPath = true;
				}
				if (wpg.currentTile != null && wpg.currentTile.location == location) {
					isCovered = true;
				}
			}
		}
	}

	public void SetAsOpen() {
		spriteRenderer.color = openColor;
		spriteRenderer.sprite = openSprite;
	}

	public void SetAsLocked() {
		spriteRenderer.color = lockedColor;
		spriteRenderer.sprite = lockedSprite;

		var collider = GetComponent<Collider>();
		if (collider != null) {
			// Disabling the collider stops further mouse enter and exit events, so a locked mark
			// can no longer be highlighted by hover.
			collider.enabled = false;
		}
	}

	public void SetAsHighlight() {
		spriteRenderer.color = highlightColor;
		spriteRenderer.sprite = highligtSprite;
	}

	protected override void OnMouseEnter() {
		base.OnMouseEnter();
		UpdateVisibility();
	}

	protected override void OnMouseExit() {
		base.OnMouseExit();
		UpdateVisibility();
	}
}
