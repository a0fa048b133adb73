/*
 * Runs the camp tutorial on the player HUD through the same step-queue pattern as the battle
 * tutorial. It explains the energy bar with a timed wait, then waits for a click on the camp
 * button, then waits for a click on the first camp option. For the two click steps, the Explain
 * method sets actionsQueueDependent to false, hooks a handler that calls Done on the shared
 * lockAction, and inserts that lock. The End method sets the flag to true and unhooks the handler.
 */
using Refugees.Common;
using Refugees.Game;
using Refugees.Game.UI;
using Refugees.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class CampTutorial
{
    /// <summary>
    /// Must be assigned before RunTutorial; it is used without a null check.
    /// </summary>
    public static ActionsHighway actionsHighway;
    /// <summary>
    /// The same instance is inserted twice, once for the camp button and once for the rest option.
    /// </summary>
    public static HighwayAction lockAction = new LockAction();
    #region tutorial

    public static void ExplainEnergyBar()
    {
        PlayerHUD pHUD = PlayerHUD.instance;
        UIBaseBar uIBaseBar = pHUD.energyBar;

        Sprite sprite = Refugees.Common.ResourcesLibrary.LoadSprite("ResourcesLib", "Sprites/UI/Mockups/ui_elements/frame_01");
        UIElementsHilghlight.Select((RectTransform)uIBaseBar.transform, sprite, Color.white, Image.Type.Sliced, null, UIElementsHilghlight.AnimationType.scale);
        pHUD.hintBox.SetActive(true);
        pHUD.hintText.localizationID = new LText("camp_tutorial_energy_bar");

        actionsHighway.insertNext(new WaitTimeAction(6.0f));
    }

    public static void EndExplainEnergyBar()
    {
        PlayerHUD pHUD = PlayerHUD.instance;
        UIBaseBar uIBaseBar = pHUD.energyBar;
        UIElementsHilghlight.Deselect((RectTransform)uIBaseBar.transform);
        pHUD.hintBox.SetActive(false);
        pHUD.hintText.localizationID = new LText(false, "");
    }

    /// <summary>
    /// Subscribed only between ExplainCampButton and EndExplainCampButton, so a camp button click
    /// releases the lock only during that step.
    /// </summary>
    static void OnCampButton_PointerClicked(UIButton button)
    {
        lockAction.Done();
    }

    public static void ExplainCampButton()
    {
        PlayerHUD pHUD = PlayerHUD.instance;

        Sprite sprite = Refugees.Common.ResourcesLibrary.LoadSprite("ResourcesLib", "Sprites/UI/Mockups/ui_elements/frame_01");
        UIElementsHilghlight.Select(pHUD.campButton.transform, sprite, Color.white, Image.Type.Sliced, null, UIElementsHilghlight.AnimationType.scale);
        // Turned off only for this step. EndExplainCampButton sets it to true rather than to any
        // earlier value.
        pHUD.campButton.actionsQueueDependent = false;
        // Uses the button's own onPointerClick event. The rest option below uses a UnityEvent
        // listener instead.
        pHUD.campButton.onPointerClick += OnCampButton_PointerClicked;
        pHUD.hintBox.SetActive(true);
        pHUD.hintText.localizationID = new LText("camp_tutorial_camp_button");

        actionsHighway.insertNext(lockAction);
    }

    public static void EndExplainCampButton()
    {
        PlayerHUD pHUD = PlayerHUD.instance;
        pHUD.campButton.actionsQueueDependent = true;
        pHUD.campButton.onPointerClick -= OnCampButton_PointerClicked;
        pHUD.hintBox.SetActive(false);
        pHUD.hintText.localizationID = new LText(false, "");
        UIElementsHilghlight.Deselect(pHUD.campButton.transform);
    }

    /// <summary>
    /// Added and removed as a UnityEvent listener on campOption1 by the rest-option pair.
    /// </summary>
    static void OnRestButtonClicked()
    {
        lockAction.Done();
    }

    public static void ExplainRestOption()
    {
        PlayerHUD pHUD = PlayerHUD.instance;

        Sprite sprite = Refugees.Common.ResourcesLibrary.LoadSprite("ResourcesLib", "Sprites/UI/Mockups/ui_elements/frame_01");
        // No hint text is shown here. EndExplainCampButton has already hidden the hint box.
        UIElementsHilghlight.Select(pHUD.campMode.campOption1.transform, sprite, Color.white, Image.Type.Sliced, null, UIElementsHilghlight.AnimationType.scale);
        pHUD.campMode.campOption1.actionsQueueDependent = false;
        pHUD.campMode.campOption1.onClick.AddListener(OnRestButtonClicked);

        actionsHighway.insertNext(lockAction);
    }

    public static void EndExplainRestOption()
    {
        PlayerHUD pHUD = PlayerHUD.instance;
        pHUD.campMode.campOption1.actionsQueueDependent = true;
        // Removal must use the same method group AddListener received, or the listener would keep
        // calling Done.
        pHUD.campMode.campOption1.onClick.RemoveListener(OnRestButtonClicked);
        UIElementsHilghlight.Deselect(pHUD.campMode.campOption1.transform);
    }

    #endregion

    /// <summary>
    /// Queues six deferred steps: each Explain followed by its End. The HUD is read when each step
    /// runs.
    /// </summary>
    public static void RunTutorial()
    {
        actionsHighway.pushAction(new PushVoidAction(() =>
        {
            ExplainEnergyBar();
        }));

        actionsHighway.pushAction(new PushVoidAction(() =>
        {
            EndExplainEnergyBar();
        }));

        actionsHighway.pushAction(new PushVoidAction(() =>
        {
            ExplainCampButton();
        }));

        actionsHighway.pushAction(new PushVoidAction(() =>
        {
            EndExplainCampButton();
        }));

        actionsHighway.pushAction(new PushVoidAction(() =>
        {
            ExplainRestOption();
        }));

        actionsHighway.pushAction(new PushVoidAction(() =>
        {
            EndExplainRestOption();
        }));
    }
}
