/*
 * Makes a different pawns group the player. It moves the player tag from the old group to the new
 * one, points the player at it, rebuilds its world controller and starts its turn, then notifies
 * the world map and UI to refresh. Nothing happens if the target is already the player or no group
 * has that ID.
 */
using FastSerialization;
using Refugees.Common.Types;
using Refugees.Game;
using Refugees.Game.Controllers;
using Refugees.Game.Entities;
using Refugees.Util;
using UnityEngine;

public class SetPlayerAction : HighwayAction 
{
    [Refugees.EditorAttributes.EditInEditor]
    public SStringProperty instanceID { get; set; }

    public SetPlayerAction()
    {
    }

    public override void Invoke()
    {
        base.Invoke();
        PawnsGroup oldPlayer = RefugeesGame.GetPlayerGroup();
        // The SStringProperty is cast to string for this comparison and for the lookup below.
        if (oldPlayer != null && oldPlayer.InstanceID == (string)instanceID)
        {
            this.Done();
            return;
        }
        PawnsGroup newPlayer = EntityManager.GetInstance<PawnsGroup>((string)instanceID);
        if (newPlayer == null)
        {
            this.Done();
            return;
        }
        if(oldPlayer != null)
        {
            oldPlayer.tags.RemoveTag(TAGS.PLAYER_TAG);
        }
        newPlayer.tags.AddTag(TAGS.PLAYER_TAG);
        RefugeesGame.GetPlayer().pawnsGroup = newPlayer;
        WorldPGManager pgmgr = WorldPGManager.instance;
        if(pgmgr != null)
        {
            // Existing controllers of both groups are destroyed first, so the new player always
            // gets a fresh controller built from the player prefab.
            if(oldPlayer != null && pgmgr.ControllerExist(oldPlayer.InstanceID))
            {
                pgmgr.DestroyController(oldPlayer.InstanceID);
            }
            if(newPlayer != null && pgmgr.ControllerExist(newPlayer.InstanceID))
            {
                pgmgr.DestroyController(newPlayer.InstanceID);
            }
            var sel = pgmgr.CreateController(newPlayer, Resources.Load<GameObject>("Prefabs/World/Controllers/Player"));
            sel.StartTurn();
        }
        // These notifications go out even when no world controller manager exists.
        MessageSystem.Notify(EVENT_GROUPS.WORLD_EVENT_GROUP, EVENTS.MAP_UPDATE);
        MessageSystem.Notify(EVENT_GROUPS.UI_EVENT_GROUP, EVENTS.UI_REFRESH);
        this.Done();
    }

    public override void OnSerialize(SMAP map)
    {
        base.OnSerialize(map);
        map["instanceID"] = instanceID;
    }

    public override void OnDeserialize(SMAP map)
    {
        base.OnDeserialize(map);
        instanceID = (SStringProperty)map["instanceID"];
    }
}
