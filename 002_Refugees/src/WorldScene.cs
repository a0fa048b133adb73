/*
 * Sets up the main world scene. Awake loads the map and enters the world state. Start applies the
 * current world's fog of war and marks, adds the HUD, announces entering the world, queues the
 * player controller and rule activation on ActionsHighway, centres the camera on the player's tile
 * and fades in from black. Destroying the scene announces the exit.
 */
using UnityEngine;

using FastSerialization;

using Refugees.Config;
using Refugees.Common;
using Refugees.Util;
using Refugees.Game;
using Refugees.Game.Entities;
using Refugees.Game.Controllers;
using Refugees.Camera;

public class WorldScene : MonoBehaviour 
{
	void Awake()
	{
		GameSession session = RefugeesGame.GetCurrentSession();
		Map map = Map.GetInstance();

		// Loaded in Awake so the map is ready before Start applies the fog of war and focuses the
		// camera.
		map.Load();

		RefugeesGame.SetGameState(GAME_STATE.WORLD);
	}

	// Use this for initialization
	void Start () 
	{
		GameSession session = RefugeesGame.GetCurrentSession();

		// create
		FogOfWar fogOfWar = FogOfWar.GetInstance();
		if(fogOfWar != null) 
		{
			// The fog view takes the fog data stored in the current world's map, then is generated
			// and drawn.
			fogOfWar.info = session.GetCurrentWorld().map.fogOfWar;
			fogOfWar.GenerateFogOfWar();
			fogOfWar.UpdateView();
		}

		MapMarksRenderer marksRenderer = MapMarksRenderer.instance;
		if(marksRenderer != null) {
			marksRenderer.ShowMarks(session.GetCurrentWorld().marks);
		}

		MessageSystem.Notify(EVENT_GROUPS.WORLD_EVENT_GROUP, EVENTS.MAP_UPDATE);
		
		// hud
		GameObject o = Instantiate(Resources.Load<GameObject>("Prefabs/UI/HUD"));

		MessageSystem.Notify(EVENT_GROUPS.WORLD_EVENT_GROUP, EVENTS.ENTER_WORLD);

		// add player
		ActionsHighway.PushAction(
			new PushVoidAction(
				delegate {
					PawnsGroup playerGroup = (PawnsGroup)session.m_player.pawnsGroup;
					if(playerGroup == null) {
						return;
					}
					
					// add controller
					WorldPGManager worldManager = WorldPGManager.instance;
					if(worldManager != null && !worldManager.ControllerExist(playerGroup.InstanceID)) {
						// Uses the Player controller prefab; creation is skipped if this group
						// already has a controller.
						WPGController controller = worldManager.CreateController(playerGroup, Resources.Load<GameObject>("Prefabs/World/Controllers/Player"));
						controller.StartTurn();
						MessageSystem.Notify(EVENT_GROUPS.WORLD_EVENT_GROUP, EVENTS.MAP_UPDATE);
					}
				})
		);

		// activate rules
		ActionsHighway.PushAction(
			new PushVoidAction(
				delegate {
					session.m_rules.ActivateAll();
				})
			);

		// focus camera to player
		PawnsGroup pg = RefugeesGame.GetPlayerGroup();
		if(pg != null) {
			// The camera moves only when both the player group and its tile are found.
			Tile tile = Map.GetInstance().GetTileByLocation(pg.woldLocation);
			if(tile != null) {
				CameraController cc = CameraController.GetInstance();
				cc.SetCameraToTile(tile);
			}
		}

		MessageSystem.Notify(EVENT_GROUPS.WORLD_EVENT_GROUP, EVENTS.MAP_UPDATE);

		FadeEffect.Fade(Color.black, new Color(0f, 0f, 0f, 0f), 1.0f, true, true);
	}

	public void OnDestroy()
	{
		MessageSystem.Notify(EVENT_GROUPS.WORLD_EVENT_GROUP, EVENTS.EXIT_WORLD);
	}
}
