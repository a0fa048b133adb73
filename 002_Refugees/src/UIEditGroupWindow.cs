/*
 * A window for picking pawns from a target group. Done is enabled only when at least minAmount
 * pawns are selected, and the result goes to onDone: 1 for Done, 0 for Close. Awake wires the
 * buttons and starts the window hidden. Show fills pawnSelection from the group and recomputes the
 * Done button whenever the selection changes. Hide runs the onHide callbacks before deactivating.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Refugees.Game.Entities;
using Refugees.Common.Types;
using Refugees.Util;

public class UIEditGroupWindow : MonoBehaviour, IWindow
{
    public UIText labelText;
    public PawnSelection pawnSelection;
    public UIButton doneButton;
    public UIButton closeButton;
    public PawnsGroup targetGroup;

    public SIntProperty minAmount;
    public SIntProperty maxAmount;

    public Action<int> onDone;

    private Action onShow;
    private Action onHide;
    
    void Awake()
    {
        doneButton.onClick.AddListener(OnDone);
        closeButton.onClick.AddListener(OnClose);
        gameObject.SetActive(false);
    }

    public void BindOnHide(Action action)
    {
        onHide += action;
    }

    public void BindOnShow(Action action)
    {
        onShow += action;
    }

    public void Hide()
    {
        if (onHide != null)
            onHide();

        gameObject.SetActive(false);
    }

    public void Show()
    {
        RDEBUG.ASSERT(targetGroup == null, "UIEditGroupWindow: Target Group is NULL!");

        var arr = targetGroup.GetPawns();
        // Clearing the requirement lets every pawn of the group be offered.
        pawnSelection.objectReuirement = null;
        pawnSelection.objects = arr;
        pawnSelection.maxAmount = maxAmount;
        pawnSelection.onChanged += UpdateWindow;
        pawnSelection.UpdateObjects();

        UpdateWindow();

        gameObject.SetActive(true);

        if (onShow != null)
            onShow();
    }

    void UpdateDoneButton()
    {
        // Example: with minAmount 2 and one pawn selected, Done stays disabled.
        doneButton.interactable = pawnSelection.selectedObjs.Count >= minAmount;
    }

    void UpdateWindow()
    {
        UpdateDoneButton();
    }

    void OnDone()
    {
        // Hide runs before onDone, so the callback sees the window already inactive.
        Hide();

        if (onDone != null)
            onDone(1);
    }

    void OnClose()
    {
        Hide();

        if (onDone != null)
            onDone(0);
    }
}
