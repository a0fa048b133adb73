/*
 * Lets the player pick one healing item and one eligible pawn, then applies that item to the pawn.
 * Show subscribes to both selection lists' change events and to the two buttons, fills the lists
 * and activates the window. Hide removes each of those subscriptions, so Show and Hide must
 * alternate or the listeners stack up. After a heal, both lists are rebuilt from the current
 * inventory and pawn health.
 */
using System;
using Refugees.Common.Events;
using Refugees.Entities;
using Refugees.Game;
using Refugees.Game.Entities;
using UnityEngine;

public class CampHealWin : MonoBehaviour, IWindow
{
    public ItemSelection itemSelection;
    public PawnSelection pawnSelection;
    public UIButton healButton;
    public UIButton closeButton;

    public event Action onHideEvent;

    public void Hide()
    {
        closeButton.onClick.RemoveListener(Hide);
        healButton.onClick.RemoveListener(OnHeal);

        itemSelection.DeselectAll();
        pawnSelection.DeselectAll();

        itemSelection.UpdateObjects();
        pawnSelection.UpdateObjects();

        itemSelection.onChanged -= UpdateButton;
        pawnSelection.onChanged -= UpdateButton;

        gameObject.SetActive(false);

        if (onHideEvent != null)
        {
            onHideEvent();
        }
    }

    public void Show()
    {
        itemSelection.onChanged += UpdateButton;
        pawnSelection.onChanged += UpdateButton;

        closeButton.onClick.AddListener(Hide);
        healButton.onClick.AddListener(OnHeal);
        UpdateWindow();
        UpdateButton();

        gameObject.SetActive(true);
    }

    void UpdateWindow()
    {
        //Items
        itemSelection.maxAmount = 1;
        itemSelection.objectReuirement = null;
        var availableHealItems = new System.Collections.Generic.List<Item>();
        availableHealItems.AddRange(RefugeesGame.GetPlayer().GetAllPlayerItemsWithAttributes(PROPERTIES.HEAL_ID));
        
        itemSelection.objects = availableHealItems.ToArray();
        itemSelection.UpdateObjects();

        //Pawns
        pawnSelection.maxAmount = 1;
        // The pawn list is filtered through CanHealPawn, so only pawns that pass it can be chosen.
        pawnSelection.objectReuirement = CanHealPawn;
        pawnSelection.objects = RefugeesGame.GetPlayerGroup().GetPawns();
        pawnSelection.UpdateObjects();
    }

    /// <summary>
    /// A pawn qualifies only when its health is strictly between zero and its maximum: 30 of 100
    /// passes, while 0 of 100 and 100 of 100 both fail.
    /// </summary>
    bool CanHealPawn(Pawn pawn)
    {
        if (pawn.health.value <= 0)
        {
            return false;
        }

        if (pawn.health.value >= pawn.health.maxValue)
        {
            return false;
        }

        return true;
    }

    void OnHeal()
    {
        // Only the first selected item and the first selected pawn are used, which matches
        // maxAmount 1 on both lists. The used items are then removed from the player's inventory
        // by ID.
        itemSelection.selectedObjs[0].UseActive(pawnSelection.selectedObjs[0]);
        RefugeesGame.GetPlayer().TakeItemsFromPlayerByID(itemSelection.selectedObjs.ToArray());

        itemSelection.Reset();
        pawnSelection.Reset();
        // Rebuilding after Reset drops the used item from the list and checks again whether the
        // healed pawn still qualifies.
        UpdateWindow();
        MessageSystem.Notify(EventGroup.NULL, EVENTS.CAMP_ABILITY_USE);
        MessageSystem.Notify(EVENT_GROUPS.UI_EVENT_GROUP, EVENTS.UI_REFRESH);        
    }

    void UpdateButton()
    {
        // The button is enabled only with at least one item and exactly one pawn selected, so
        // OnHeal's [0] indexing has an entry to read.
        healButton.interactable = itemSelection.selectedObjs.Count > 0 && pawnSelection.selectedObjs.Count == 1;
    }

    public void BindOnShow(Action action)
    {
    }

    public void BindOnHide(Action action)
    {
        onHideEvent += action;
    }
}
