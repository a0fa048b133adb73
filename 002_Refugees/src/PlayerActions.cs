/*
 * Runs a player UI action. For openInventory it shows the player inventory panel, creating it from
 * a prefab if none exists in the scene, and completes the action only when the panel is hidden.
 */
using Refugees.UI;
using Refugees.Entities;
using FastSerialization;
using UnityEngine;
using Refugees.EditorAttributes;


public class PlayerActions : HighwayAction
{
    private PlayerInventories inventory;

	[EditInEditor]
	public PLAYER_ACTIONS actionType{ get; set;}

    public override void Invoke()
    {
        base.Invoke();
        // Only openInventory is handled. Invoke does not call Done itself; completion comes from
        // the hide callback.
        if(actionType == PLAYER_ACTIONS.openInventory)
        {
            OpenInventory();
        }
    }

    public void OpenInventory()
    {
        inventory = MonoBehaviour.FindObjectOfType<PlayerInventories>();
        if (inventory == null)
        {
            // The prefab is loaded from Resources and parented to the canvas with
            // worldPositionStays false, so it keeps its local layout.
            inventory = MonoBehaviour.Instantiate(Resources.Load<GameObject>("Prefabs/UI/PlayerInventories"))
                .GetComponent<PlayerInventories>();
            inventory.transform.SetParent(CanvasExtension.GetCanvas().transform, false);
        }

        inventory.hideBtn.interactable = true;
        inventory.hideBtn.actionsQueueDependent = false;
        // Done is bound as the hide callback, so the action stays active while the panel is open.
        inventory.BindOnHide(Done);
        inventory.Show();
    }

    private void OnHide()
    {
        MonoBehaviour.Destroy(this.inventory.gameObject);
        Done();
    }

	public override void OnSerialize(SMAP map)
    {
        base.OnSerialize(map);
		map.Strings["actionType"] = actionType.ToString();
    }

    public override void OnDeserialize(SMAP map)
    {
        base.OnDeserialize(map);
		actionType = FS_Utility.GetEnum<PLAYER_ACTIONS>(map, "actionType");
    }
}
