/*
 * Runs a scripted first-battle tutorial on the battle map by queueing steps on a shared
 * ActionsHighway. RunTutorial pushes each step as a deferred call, so the methods run in sequence
 * when the highway reaches them. Each Explain method highlights one element, shows a localized
 * hint and then inserts a wait. The first step instead inserts a lock that only a pawn dropped on
 * the first battle spot releases. The matching End method undoes that step's highlight and hint.
 * ShowDraggin disables every pawn, battle spot and slot past index 0, and EndTutorial re-enables
 * them at the end.
 */
using Refugees.Common;
using Refugees.Game;
using Refugees.Game.TextBattle;
using Refugees.Game.UI;
using Refugees.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class BattleTutorial
{
    /// <summary>
    /// Must be assigned before RunTutorial is called. Every step uses it without a null check.
    /// </summary>
    public static ActionsHighway actionsHighway;
    /// <summary>
    /// This single instance is shared by the drag step. ShowDraggin inserts it, and
    /// Draggin_OnBattleSpotPawnDropped calls Done on it.
    /// </summary>
    public static HighwayAction lockAction = new LockAction();

    #region tutorial

    public static void ShowDraggin()
    {
        UIBattleMap uIBattleMap = UIBattleMap.Instance;
        // Stays disabled for the whole tutorial until EndTutorial turns it back on.
        uIBattleMap.inventoryButton.enabled = false;

        // disable all but one pawns
        for (int a = 1; a < uIBattleMap.pawns.Length; ++a)
        {
            // The loop starts at 1, so only pawn 0 stays usable. With four pawns, indices 1 to 3
            // are disabled.
            uIBattleMap.pawns[a].enabled = false;
        }

        // disable all but one battlespot
        for (int a = 1; a < uIBattleMap.battleSpots.Length; ++a)
        {
            // Likewise, only battle spot 0 stays enabled. The drag and every later hint target
            // spot 0.
            uIBattleMap.battleSpots[a].enabled = false;
        }
		
		// get the first battlespot trigger
		UITrigger lastTrigger = uIBattleMap.battleSpots[0].GetComponentInChildren<UITrigger>();
        // disable all but one battle pawn slots
        for (int a = 1; a < uIBattleMap.slots.Count; ++a)
        {
            // Leaves the first spot's own trigger enabled if it also appears in the slot list, so
            // the drop target keeps working. Slot 0 is skipped by the loop start.
            if (uIBattleMap.slots[a] == lastTrigger)
            {
                continue;
            }
			
			uIBattleMap.slots[a].enabled = false;
        }

        // show with tween from 1st slot
        Sprite sprite = Refugees.Common.ResourcesLibrary.LoadSprite("ResourcesLib", "Sprites/UI/Mockups/ui_elements/frame_01");
        // Marks the drag source (slot 0) and, next, the drop target with the same frame.
        // EndDraggin deselects both transforms.
        UIElementsHilghlight.Select(uIBattleMap.slots[0].transform, sprite, Color.white, Image.Type.Sliced, null, UIElementsHilghlight.AnimationType.scale);

        // show with tween from 1st battlespot
        UIElementsHilghlight.Select(lastTrigger.transform, sprite, Color.white, Image.Type.Sliced, null, UIElementsHilghlight.AnimationType.scale);

        // display info
        uIBattleMap.hintBox.SetActive(true);
        uIBattleMap.hintText.localizationID = new LText("battle_tutorial_drag_pawn");

        // wait further battlepawn dragin
		lastTrigger.onPointerExit += Draggin_OnBattleSpotPawnDropped;
		
        // The onPointerExit subscription above plus this lock hold the highway on this step. Only
        // the handler calling lockAction.Done lets it move on.
        actionsHighway.insertNext(lockAction);
    }

    /// <summary>
    /// Fires on every pointer exit from spot 0's trigger, not only on drops. If spot 0 still has no
    /// pawn it returns and the lock stays held, so moving the pointer out without dropping does not
    /// advance the tutorial.
    /// </summary>
    static void Draggin_OnBattleSpotPawnDropped(UITrigger trigger, PointerEventData data)
    {
        // check if it has pawn
		UIBattleMap uIBattleMap = UIBattleMap.Instance;
        if (uIBattleMap.battleSpots[0].GetPawn() == null)
        {
            return;
        }

        lockAction.Done();
    }

    public static void EndDraggin()
    {
		UIBattleMap uIBattleMap = UIBattleMap.Instance;
		// Fetches the same trigger ShowDraggin subscribed to, so the -= below removes that exact
		// handler. Left subscribed, later pointer exits would keep calling Done on the shared
		// lock.
		UITrigger lastTrigger = uIBattleMap.battleSpots[0].GetComponentInChildren<UITrigger>();
        uIBattleMap.hintBox.SetActive(false);
        // Blanks the hint. Every End step uses this same LText(false, "") form to undo its Explain
        // step.
        uIBattleMap.hintText.localizationID = new LText(false, "");
		
		// Must happen before the next step, because lockAction is static and any further exit with
		// a pawn on spot 0 would call Done again.
		lastTrigger.onPointerExit -= Draggin_OnBattleSpotPawnDropped;
		
        UIElementsHilghlight.Deselect(uIBattleMap.slots[0].transform);
        UIElementsHilghlight.Deselect(lastTrigger.transform);
    }

    /// <summary>
    /// barsHintBoxes indices 0, 1 and 2 are used for attack, agility and defense. The RectTransform
    /// cast must match the one used in the End method so Deselect gets the same transform.
    /// </summary>
    public static void ExplainAttackProperty()
    {
        UIBattleMap uIBattleMap = UIBattleMap.Instance;
        UIBattleSpot uIBattleSpot = uIBattleMap.battleSpots[0];

        // show tooltip
        Sprite sprite = Refugees.Common.ResourcesLibrary.LoadSprite("ResourcesLib", "Sprites/UI/Mockups/ui_elements/frame_01");
        uIBattleMap.hintBox.SetActive(true);
        uIBattleMap.hintText.localizationID = new LText("battle_tutorial_attack_property");
        UIElementsHilghlight.Select((RectTransform)uIBattleSpot.barsHintBoxes[0].transform, sprite, Color.white, Image.Type.Sliced, null, UIElementsHilghlight.AnimationType.scale);

        // The End step pushed after this one in RunTutorial is meant to run only once this wait is
        // done.
        actionsHighway.insertNext(new WaitTimeAction(6.0f));
    }

    public static void EndExplainAttackProperty()
    {
        UIBattleMap uIBattleMap = UIBattleMap.Instance;
        UIBattleSpot uIBattleSpot = uIBattleMap.battleSpots[0];

        // hide hint box
        uIBattleMap.hintBox.SetActive(false);
        uIBattleMap.hintText.localizationID = new LText(false, "");
        // Deselects the exact transform highlighted in ExplainAttackProperty.
        UIElementsHilghlight.Deselect((RectTransform)uIBattleSpot.barsHintBoxes[0].transform);
    }

    public static void ExplainAgilityProperty()
    {
        UIBattleMap uIBattleMap = UIBattleMap.Instance;
        UIBattleSpot uIBattleSpot = uIBattleMap.battleSpots[0];

        // show tooltip
        Sprite sprite = Refugees.Common.ResourcesLibrary.LoadSprite("ResourcesLib", "Sprites/UI/Mockups/ui_elements/frame_01");
        uIBattleMap.hintBox.SetActive(true);
        uIBattleMap.hintText.localizationID = new LText("battle_tutorial_agility_property");
        UIElementsHilghlight.Select((RectTransform)uIBattleSpot.barsHintBoxes[1].transform, sprite, Color.white, Image.Type.Sliced, null, UIElementsHilghlight.AnimationType.scale);

        actionsHighway.insertNext(new WaitTimeAction(6.0f));
    }

    public static void EndExplainAgilityProperty()
    {
        UIBattleMap uIBattleMap = UIBattleMap.Instance;
        UIBattleSpot uIBattleSpot = uIBattleMap.battleSpots[0];

        // hide hint box
        uIBattleMap.hintBox.SetActive(false);
        uIBattleMap.hintText.localizationID = new LText(false, "");
        // Same pairing as above, with bar 1.
        UIElementsHilghlight.Deselect((RectTransform)uIBattleSpot.barsHintBoxes[1].transform);
    }

    public static void ExplainDefenseProperty()
    {
        UIBattleMap uIBattleMap = UIBattleMap.Instance;
        UIBattleSpot uIBattleSpot = uIBattleMap.battleSpots[0];

        // show tooltip
        Sprite sprite = Refugees.Common.ResourcesLibrary.LoadSprite("ResourcesLib", "Sprites/UI/Mockups/ui_elements/frame_01");
        uIBattleMap.hintBox.SetActive(true);
        uIBattleMap.hintText.localizationID = new LText("battle_tutorial_defense_property");
        UIElementsHilghlight.Select((RectTransform)uIBattleSpot.barsHintBoxes[2].transform, sprite, Color.white, Image.Type.Sliced, null, UIElementsHilghlight.AnimationType.scale);

        actionsHighway.insertNext(new WaitTimeAction(6.0f));
    }

    public static void EndExplainDefenseProperty()
    {
        UIBattleMap uIBattleMap = UIBattleMap.Instance;
        UIBattleSpot uIBattleSpot = uIBattleMap.battleSpots[0];

        // hide hint box
        uIBattleMap.hintBox.SetActive(false);
        uIBattleMap.hintText.localizationID = new LText(false, "");
        // Same pairing as above, with bar 2.
        UIElementsHilghlight.Deselect((RectTransform)uIBattleSpot.barsHintBoxes[2].transform);
    }

    /// <summary>
    /// The tactic buttons map as buttons[1] to BRUTEFORCE, buttons[2] to STEALTH and buttons[0] to
    /// HIDE. Each Explain method also selects its tactic on spot 0 so the choice is visible.
    /// </summary>
    public static void ExplainAttack()
    {
        UIBattleMap uIBattleMap = UIBattleMap.Instance;
        UIBattleSpot uIBattleSpot = uIBattleMap.battleSpots[0];

        // show tooltip
        Sprite sprite = Refugees.Common.ResourcesLibrary.LoadSprite("ResourcesLib", "Sprites/UI/Mockups/ui_elements/frame_01");
        uIBattleMap.hintBox.SetActive(true);
        uIBattleMap.hintText.localizationID = new LText("battle_tutorial_bruteforce");
        UIElementsHilghlight.Select(uIBattleSpot.buttons[1].transform, sprite, Color.white, Image.Type.Sliced, null, UIElementsHilghlight.AnimationType.scale);
        uIBattleSpot.SelectTactic(BATTLEPAWN_TACTIC.BRUTEFORCE);

        // Waits 12 seconds here, twice the 6 seconds used by every other timed step.
        actionsHighway.insertNext(new WaitTimeAction(12.0f));
    }

    public static void EndExplainAttack()
    {
        UIBattleMap uIBattleMap = UIBattleMap.Instance;
        UIBattleSpot uIBattleSpot = uIBattleMap.battleSpots[0];

        // hide hint box
        uIBattleMap.hintBox.SetActive(false);
        uIBattleMap.hintText.localizationID = new LText(false, "");
        UIElementsHilghlight.Deselect(uIBattleSpot.buttons[1].transform);
    }

    public static void ExplainStealth()
    {
        UIBattleMap uIBattleMap = UIBattleMap.Instance;
        UIBattleSpot uIBattleSpot = uIBattleMap.battleSpots[0];

        // show tooltip
        Sprite sprite = Refugees.Common.ResourcesLibrary.LoadSprite("ResourcesLib", "Sprites/UI/Mockups/ui_elements/frame_01");
        uIBattleMap.hintBox.SetActive(true);
        uIBattleMap.hintText.localizationID = new LText("battle_tutorial_stealth");
        UIElementsHilghlight.Select(uIBattleSpot.buttons[2].transform, sprite, Color.white, Image.Type.Sliced, null, UIElementsHilghlight.AnimationType.scale);
        // Switches spot 0 away from BRUTEFORCE, which ExplainAttack set.
        uIBattleSpot.SelectTactic(BATTLEPAWN_TACTIC.STEALTH);

        actionsHighway.insertNext(new WaitTimeAction(6.0f));
    }

    public static void EndExplainStealth()
    {
        UIBattleMap uIBattleMap = UIBattleMap.Instance;
        UIBattleSpot uIBattleSpot = uIBattleMap.battleSpots[0];

        // hide hint box
        uIBattleMap.hintBox.SetActive(false);
        uIBattleMap.hintText.localizationID = new LText(false, "");
        UIElementsHilghlight.Deselect(uIBattleSpot.buttons[2].transform);
    }

    public static void ExplainDefense()
    {
        UIBattleMap uIBattleMap = UIBattleMap.Instance;
        UIBattleSpot uIBattleSpot = uIBattleMap.battleSpots[0];

        // show tooltip
        Sprite sprite = Refugees.Common.ResourcesLibrary.LoadSprite("ResourcesLib", "Sprites/UI/Mockups/ui_elements/frame_01");
        uIBattleMap.hintBox.SetActive(true);
        // This step, named for defense, shows the hide hint and selects HIDE.
        uIBattleMap.hintText.localizationID = new LText("battle_tutorial_hide");
        UIElementsHilghlight.Select(uIBattleSpot.buttons[0].transform, sprite, Color.white, Image.Type.Sliced, null, UIElementsHilghlight.AnimationType.scale);
        uIBattleSpot.SelectTactic(BATTLEPAWN_TACTIC.HIDE);

        actionsHighway.insertNext(new WaitTimeAction(6.0f));
    }

    public static void EndExplainDefense()
    {
        UIBattleMap uIBattleMap = UIBattleMap.Instance;
        UIBattleSpot uIBattleSpot = uIBattleMap.battleSpots[0];

        // hide hint box
        uIBattleMap.hintBox.SetActive(false);
        uIBattleMap.hintText.localizationID = new LText(false, "");
        UIElementsHilghlight.Deselect(uIBattleSpot.buttons[0].transform);
        // Puts spot 0 back on BRUTEFORCE after the three tactic demos, leaving the tactic
        // ExplainAttack first chose.
        uIBattleSpot.SelectTactic(BATTLEPAWN_TACTIC.BRUTEFORCE);
    }

    public static void ExplainInventory()
    {
        UIBattleMap uIBattleMap = UIBattleMap.Instance;

        // show tooltip
        Sprite sprite = Refugees.Common.ResourcesLibrary.LoadSprite("ResourcesLib", "Sprites/UI/Mockups/ui_elements/frame_01");
        uIBattleMap.hintBox.SetActive(true);
        uIBattleMap.hintText.localizationID = new LText("battle_tutorial_inventory");
        UIElementsHilghlight.Select(uIBattleMap.inventoryButton.transform, sprite, Color.white, Image.Type.Sliced, null, UIElementsHilghlight.AnimationType.scale);

        actionsHighway.insertNext(new WaitTimeAction(6.0f));
    }

    public static void EndExplainInventory()
    {
        UIBattleMap uIBattleMap = UIBattleMap.Instance;

        // hide hint box
        uIBattleMap.hintBox.SetActive(false);
        uIBattleMap.hintText.localizationID = new LText(false, "");
        UIElementsHilghlight.Deselect(uIBattleMap.inventoryButton.transform);
    }

    public static void ExplainBegining()
    {
        UIBattleMap uIBattleMap = UIBattleMap.Instance;

        // show tooltip
        Sprite sprite = Refugees.Common.ResourcesLibrary.LoadSprite("ResourcesLib", "Sprites/UI/Mockups/ui_elements/frame_01");
        uIBattleMap.hintBox.SetActive(true);
        uIBattleMap.hintText.localizationID = new LText("battle_tutorial_fight");
        // Points at the battle button with the fight hint. No lock is used, so the tutorial does
        // not wait for a press.
        UIElementsHilghlight.Select(uIBattleMap.battleButton.transform, sprite, Color.white, Image.Type.Sliced, null, UIElementsHilghlight.AnimationType.scale);

        actionsHighway.insertNext(new WaitTimeAction(6.0f));
    }

    public static void EndExplainBegning()
    {
        UIBattleMap uIBattleMap = UIBattleMap.Instance;

        // hide hint box
        uIBattleMap.hintBox.SetActive(false);
        uIBattleMap.hintText.localizationID = new LText(false, "");
        UIElementsHilghlight.Deselect(uIBattleMap.battleButton.transform);
    }

    /// <summary>
    /// Undoes ShowDraggin's disabling for indices from 1 onward and hides the hint box. The slot
    /// ShowDraggin skipped is set enabled too, a no-op. The hint text was already blanked by
    /// EndExplainBegning.
    /// </summary>
    public static void EndTutorial()
    {
        UIBattleMap uIBattleMap = UIBattleMap.Instance;

        uIBattleMap.inventoryButton.enabled = true;
        uIBattleMap.hintBox.SetActive(false);

        // enable all pawns
        for (int a = 1; a < uIBattleMap.pawns.Length; ++a)
        {
            uIBattleMap.pawns[a].enabled = true;
        }

        // enable all battlespots
        for (int a = 1; a < uIBattleMap.battleSpots.Length; ++a)
        {
            uIBattleMap.battleSpots[a].enabled = true;
        }

        // enable all battle pawn slots
        for (int a = 1; a < uIBattleMap.slots.Count; ++a)
        {
            uIBattleMap.slots[a].enabled = true;
        }
    }

    #endregion

    /// <summary>
    /// Queues 19 steps, each wrapped in a lambda, so UIBattleMap.Instance and its elements are read
    /// when the step runs rather than now. The order is each Explain followed by its End, then
    /// EndTutorial last.
    /// </summary>
    public static void RunTutorial()
    {
        actionsHighway.pushAction(new PushVoidAction(() =>
        {
            ShowDraggin();
        }));

        actionsHighway.pushAction(new PushVoidAction(() =>
        {
            EndDraggin();
        }));

        actionsHighway.pushAction(new PushVoidAction(() =>
        {
            ExplainAttackProperty();
        }));

        actionsHighway.pushAction(new PushVoidAction(() =>
        {
            EndExplainAttackProperty();
        }));

        actionsHighway.pushAction(new PushVoidAction(() =>
        {
            ExplainAgilityProperty();
        }));

        actionsHighway.pushAction(new PushVoidAction(() =>
        {
            EndExplainAgilityProperty();
        }));

        actionsHighway.pushAction(new PushVoidAction(() =>
        {
            ExplainDefenseProperty();
        }));

        actionsHighway.pushAction(new PushVoidAction(() =>
        {
            EndExplainDefenseProperty();
        }));

        actionsHighway.pushAction(new PushVoidAction(() =>
        {
            ExplainAttack();
        }));

        actionsHighway.pushAction(new PushVoidAction(() =>
        {
            EndExplainAttack();
        }));

        actionsHighway.pushAction(new PushVoidAction(() =>
        {
            ExplainStealth();
        }));

        actionsHighway.pushAction(new PushVoidAction(() =>
        {
            EndExplainStealth();
        }));

        actionsHighway.pushAction(new PushVoidAction(() =>
        {
            ExplainDefense();
        }));

        actionsHighway.pushAction(new PushVoidAction(() =>
        {
            EndExplainDefense();
        }));

        actionsHighway.pushAction(new PushVoidAction(() =>
        {
            ExplainInventory();
        }));

        actionsHighway.pushAction(new PushVoidAction(() =>
        {
            EndExplainInventory();
        }));

        actionsHighway.pushAction(new PushVoidAction(() =>
        {
            ExplainBegining();
        }));

        actionsHighway.pushAction(new PushVoidAction(() =>
        {
            EndExplainBegning();
        }));

        actionsHighway.pushAction(new PushVoidAction(() =>
        {
            // Runs after every hint is closed, giving back full control of pawns, spots, slots and
            // the inventory.
            EndTutorial();
        }));
    }
}
