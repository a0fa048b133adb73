/*
 * Two camp UI pieces. CampWarnings rebuilds warning badges and a list of per-pawn warning lines
 * from the player group's state each time Update runs, and CookWin lets the player feed up to
 * three food items to one pawn. CampWarnings clears its three target elements first, so each pass
 * reflects only the current state, and GetText returns the lines collected by the last Update.
 * CookWin wires its buttons once in Start but subscribes to selection changes in Show and
 * unsubscribes in Hide, so those two calls must come in pairs.
 */
using System;
using System.Text;
using Refugees.Entities;
using Refugees.Game;
using Refugees.Game.Entities;
using UnityEngine;

[Serializable]
public class CampWarnings
{
    public CookWin cookWin;
    public RectTransform foodButtonRT;
    public RectTransform healButtonRT;
    public RectTransform energyBarRT;

    public Sprite foodWarningSprite;
    public Color foodWarnignColor;

    public Sprite healthWarningSprite;
    public Color healthWarningColor;

    public Sprite energyWarningSprite;
    public Color energyWarningColor;

    /// <summary>
    /// Built on the first Update from the three serialized RectTransforms; these are the only
    /// elements whose notifications get cleared.
    /// </summary>
    RectTransform[] allElements;

    public LText pawnHealthWarningText;
    public LText pawnHungerWarningText;
    public LText pawnStressWarningText;

    public Vector2 notificationsSize = new Vector2(16, 16);
    public Vector2 pawnsNotificationSize = new Vector2(20, 20);

    /// <summary>
    /// Recreated in every Update that finds a player group, so GetText returns only the lines from
    /// that pass.
    /// </summary>
    StringBuilder sb;

    public void Update()
    {
        if (allElements == null)
        {
            allElements = new RectTransform[] { foodButtonRT, healButtonRT, energyBarRT };
        }

        //Clear all notifications
        for (int i = 0; i < allElements.Length; i++)
        {
            UIElementsNotifications.RemoveNotifications(allElements[i]);
        }

        var playerGroup = RefugeesGame.GetPlayerGroup();

        // Returning here happens after the badges were cleared, so no badges remain and sb keeps
        // whatever the previous pass wrote.
        if(playerGroup == null)
        {
            return;
        }

        sb = new StringBuilder();
        var pawns = playerGroup.GetPawns();

        //Show pawns warnings:

        //HP
        int hpLow = 0;

        for (int i = 0; i < pawns.Length; i++)
        {
            // A pawn below half its maximum counts as low: health 40 of 100 is under 50 and adds a
            // line. The heal button gets a single badge however many pawns are low.
            if (pawns[i].health < pawns[i].health.maxValue / 2)
            {
                hpLow++;
                sb.AppendLine(pawnHealthWarningText.GetTextWithArgs(pawns[i].name.GetText()));
            }
        }

        if (hpLow > 0)
        {
            UIElementsNotifications.AddNotification(healButtonRT, 
                new UIElementsNotifications.WarningTemplate(healthWarningSprite, healthWarningColor, new Vector2(1, -1), notificationsSize));
        }

        //Stress
        for (int i = 0; i < pawns.Length; i++)
        {
            // Stress at its maximum only adds a text line; no badge is placed for it.
            if (pawns[i].stress == pawns[i].stress.maxValue)
            {
                sb.AppendLine(pawnStressWarningText.GetTextWithArgs(pawns[i].name.GetText()));
            }
        }

        //Food and feeding
        bool needToFeed = false;

        for (int i = 0; i < pawns.Length; i++)
        {
            // A hunger value of zero adds one line per pawn and sets a single badge on the food
            // button.
            if (pawns[i].hunger == 0)
            {
                sb.AppendLine(pawnHungerWarningText.GetTextWithArgs(pawns[i].name.GetText()));
                needToFeed = true;
            }
        }

        if (needToFeed)
        {
            UIElementsNotifications.AddNotification(foodButtonRT,
                new UIElementsNotifications.WarningTemplate(foodWarningSprite, foodWarnignColor, new Vector2(1, -1), notificationsSize));
        }

        if(playerGroup.energy == 0)
        {
            // The returned notification object is kept so that a context hint can be attached to
            // the energy badge.
            var go = UIElementsNotifications.AddNotification(energyBarRT,
                new UIElementsNotifications.WarningTemplate(energyWarningSprite, energyWarningColor, new Vector2(-1, -1), notificationsSize));

            ContextHintHelper.Instance.SetHint(go, new ContextHintHelper.HintInfo { info = (LText)"hint_warning_enregy" });
        }
    }

    public string GetText()
    {
        return sb.ToString();
    }
}

public class CookWin : MonoBehaviour, IWindow
{
    public ItemSelection foodItemSelection;
    public PawnSelection eatPawnTarget;
    public UIButton eatButton;
    public UIButton closeButton;

    public event Action onHideEvent;

    void Start()
    {
        eatButton.onClick.AddListener(OnEat);
        closeButton.onClick.AddListener(Hide);
    }

    void OnEat()
    {
        // Every selected food item, up to three, is used on the one selected pawn, and then all of
        // them are taken from the inventory together.
        var items = foodItemSelection.selectedObjs.ToArray();
        for (int i = 0; i < items.Length; i++)
        {
            items[i].UseActive(eatPawnTarget.selectedObjs[0]);
        }

        RefugeesGame.GetPlayer().TakeItemsFromPlayerByID(items);

        foodItemSelection.Reset();
        eatPawnTarget.Reset();
        // Resetting and then rebuilding makes eaten items disappear and stops a pawn that became
        // full from being eligible.
        UpdateWindow();
        MessageSystem.Notify(EVENT_GROUPS.UI_EVENT_GROUP, EVENTS.UI_REFRESH);   
    }

    public void Show()
    {
        foodItemSelection.onChanged += UpdateButtons;
        eatPawnTarget.onChanged += UpdateButtons;

        UpdateWindow();
        UpdateButtons();

        gameObject.SetActive(true);
    }

    void UpdateWindow()
    {
        eatPawnTarget.maxAmount = 1;
        eatPawnTarget.objectReuirement = CanPawnEat;
        eatPawnTarget.objects = RefugeesGame.GetPlayerGroup().pawns.PtrsToList().ToArray();
        eatPawnTarget.UpdateObjects();

        foodItemSelection.maxAmount = 3;
        foodItemSelection.objectReuirement = null;
        foodItemSelection.objects = RefugeesGame.GetPlayer().GetAllPlayerItemsWithAttributes(PROPERTIES.CALORIC_ID).ToArray();
        foodItemSelection.UpdateObjects();
    }

    public void Hide()
    {       
        foodItemSelection.DeselectAll();
        eatPawnTarget.DeselectAll();

        foodItemSelection.UpdateObjects();
        eatPawnTarget.UpdateObjects();

        foodItemSelection.onChanged -= UpdateButtons;
        eatPawnTarget.onChanged -= UpdateButtons;

        gameObject.SetActive(false);

        if (onHideEvent != null)
        {
            onHideEvent();
        }
    }

    /// <summary>
    /// A pawn may eat only while its hunger is below the maximum, so a full pawn can't be picked.
    /// </summary>
    bool CanPawnEat(Pawn pawn)
    {
        return pawn.hunger.value < pawn.hunger.maxValue;
    }

    bool ReadyToEat()
    {
        if(foodItemSelection.selectedObjs.Count == 0)
        {
            return false;
        }

        // maxAmount is set to 1 by UpdateWindow, so exactly one pawn must be chosen and OnEat's
        // [0] index has an entry.
        if(eatPawnTarget.selectedObjs.Count != eatPawnTarget.maxAmount)
        {
            return false;
        }

        return true;
    }

    void UpdateButtons()
    {
        eatButton.interactable = ReadyToEat();
    }

    public void BindOnShow(Action action)
    {
    }

    public void BindOnHide(Action action)
    {
        onHideEvent += action;
    }
}
