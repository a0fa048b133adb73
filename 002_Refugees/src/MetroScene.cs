/*
 * Sets up a world scene that uses the metro player controller. It loads the map, adds a HUD if
 * none exists, announces entering the world, queues the creation of the player group's controller
 * and the activation of the session rules on ActionsHighway, then fades in from black. Leaving the
 * scene announces the exit.
 */
using UnityEngine;

using FastSerialization;

using Refugees.Config;
using Refugees.Common;
using Refugees.Util;
using Refugees.Game;
using Refugees.Game.Entities;
using Refugees.Game.Controllers;

public class MetroScene : MonoBehaviour 
{
	void Start () 
	{
		GameSession session = RefugeesGame.GetCurrentSession();

		RefugeesGame.SetGameState(GAME_STATE.WORLD);

		{ // load map
			Map map = Map.GetInstance();
			if(map != null) {
				map.Load();
			} 
			MessageSystem.Notify(EVENT_GROUPS.WORLD_EVENT_GROUP, EVENTS.MAP_UPDATE);
		}

		// add hud
		if(FindObjectOfType<PlayerHUD>() == null)
		{
			// Runs only when no PlayerHUD is present, so an existing HUD is not duplicated.
			GameObject o = Instantiate(Resources.Load<GameObject>("Prefabs/UI/HUD"));
		}

		MessageSystem.Notify(EVENT_GROUPS.WORLD_EVENT_GROUP, EVENTS.ENTER_WORLD);

		// add player
		ActionsHighway.PushAction(
			new PushVoidAction(
				delegate {
					// Uses the session captured at Start; a player without a pawns group gets no
					// controller.
					PawnsGroup playerGroup = (PawnsGroup)session.m_player.pawnsGroup;
					if(playerGroup == null) {
						return;
					}
					
					// add controller
					WorldPGManager worldManager = WorldPGManager.instance;
					// Creation is skipped when this group already has a controller, so entering
					// again does not add a second one.
					if(worldManager != null && !worldManager.ControllerExist(playerGroup.InstanceID)) {
						WPGController controller = worldManager.CreateController(playerGroup, Resources.Load<GameObject>("Prefabs/World/Controllers/Player_Metro"));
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

		MessageSystem.Notify(EVENT_GROUPS.WORLD_EVENT_GROUP, EVENTS.MAP_UPDATE);

		FadeEffect.Fade(Color.black, new Color(0f, 0f, 0f, 0f), 1.0f, true, true);
	}

	public void OnDestroy()
	{
		MessageSystem.Notify(EVENT_GROUPS.WORLD_EVENT_GROUP, EVENTS.EXIT_WORLD);
	}
}
