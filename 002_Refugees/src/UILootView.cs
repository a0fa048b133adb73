using System;
using UnityEngine;

namespace Refugees.Entities
{
    /// <summary>
    /// Loot window: the loot inventory on lootGrid beside the player's inventories. The loot grid
    /// shares the player grids' controller, so items are moved across by drag or by two clicks.
    /// The player inventories' hide button closes the window.
    /// </summary>
    public class UILootView : MonoBehaviour
    {
        public const string DefaultPrefab = "Prefabs/UI/UILootView";

        public PlayerInventories playerInventories;
        public UIItemsGrid lootGrid;

        Action m_onDone;

        /// <summary>
        /// A null prefab loads DefaultPrefab. onDone runs when the window is closed.
        /// </summary>
        public static void BuildView(GridInventory inventory, Canvas canvas, string prefab, Action onDone)
        {
            UILootView view = Instantiate(Resources.Load<GameObject>(prefab ?? DefaultPrefab)).GetComponent<UILootView>();
            view.transform.SetParent(canvas.transform, false);
            view.m_onDone = onDone;

            view.lootGrid.inventory = inventory;
            view.lootGrid.controller = view.playerInventories.controller;
            view.lootGrid.GenerateGrid();
            view.lootGrid.UpdateCells();

            // Opened from a queued action, so the hide button must work while the queue is busy,
            // as in PlayerActions.
            view.playerInventories.hideBtn.actionsQueueDependent = false;
            view.playerInventories.BindOnHide(view.Close);
            view.playerInventories.Show();
        }

        void Close()
        {
            Destroy(gameObject);

            if (m_onDone != null)
                m_onDone();
        }
    }
}
