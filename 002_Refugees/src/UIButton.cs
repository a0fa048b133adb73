/*
 * Extends Unity's Button with C# delegates and UnityEvents for press, release, hover enter and
 * exit, drag start, click, and a delayed hover callback. It also adds an optional key binding,
 * hover scaling, and tinting of extra graphics with the button's ColorBlock colors. Awake stores
 * the base scale, creates the hover timer and looks for a UIText child. OnEnable binds the key
 * through InputManager and OnDisable unbinds it and restores the scale. A key press runs the click
 * path with null event data, and most handlers return early while a dependent button's
 * ActionsHighway queue is not empty.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Refugees.Common.Events;
using Refugees.Common.Helpers;
using System.Collections.Generic;
using Refugees.Game;
using Refugees.EditorAttributes;
using Refugees.Sound;
using System;
using UnityEngine.Events;

public class UIButton : Button, IEventSystemHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    /// <summary>
    /// Set true by OnPointerEnter and false by OnPointerExit; IsMouseOver ORs it with a geometric
    /// test.
    /// </summary>
    public bool isMouseOver;

    private RectTransform m_rectTransform;
    public new RectTransform transform
    {
        get
        {
            if (m_rectTransform == null)
                m_rectTransform = (RectTransform)base.transform;
            return m_rectTransform;
        }
    }

    public bool scaleOnMouseOver;

    [NonSerialized]
    public float pointerDownDelay = 0.1f;
    /// <summary>
    /// Multiplies baseScale on pointer enter when scaleOnMouseOver is set; 1.1 on a base of (1,1,1)
    /// gives (1.1,1.1,1.1).
    /// </summary>
    public float onMouseOverScaleMult = 1f;

    /// <summary>
    /// Hides the base property so that setting it also tints targetGraphics with the normal or
    /// disabled color, keeping the extra graphics in step with the state.
    /// </summary>
    new public bool interactable
    {
        get { return base.interactable; }
        set { base.interactable = value; SetColorForGraphics(value ? colors.normalColor : colors.disabledColor); }
    }

    /// <summary>
    /// Captured in Awake before any hover scaling, and restored on exit and on disable.
    /// </summary>
    Vector3 baseScale;

    public UIText text;

    public bool useKey = false;
    public KeyCode key;

    /// <summary>
    /// When set, down, drag-start, click and enter handlers return at once while
    /// ActionsHighway.IsEmpty() is false.
    /// </summary>
    public bool actionsQueueDependent = false;

    public string notificationEvent;

    /// <summary>
    /// Calls OnPointerStay; it is started on enter only when onPointerStay has a listener, and
    /// cancelled on exit.
    /// </summary>
    TimerEvent timerEvent;

    public Action<UIButton> onPointerDown;
    public Action<UIButton> onPointerUp;
    public Action<UIButton> onPointerEnter;
    public Action<UIButton> onPointerExit;
    public Action<UIButton> onPointerDragStarted;
    public Action<UIButton> onPointerClick;
    public Action<UIButton> onPointerStay;

    public GAME_SOUND targetSound = GAME_SOUND.CLICK;

    public List<Graphic> targetGraphics = new List<Graphic>();

    public UnityEvent onPointerDownEvent;
    public UnityEvent onPointerUpEvent;
    public UnityEvent onPointerEnterEvent;
    public UnityEvent onPointerExitEvent;

    protected override void Awake()
    {
        base.Awake();
        baseScale = transform.localScale;

        timerEvent = new TimerEvent(OnPointerStay);

        if (text == null)
            text = GetComponentInChildren<UIText>();
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Bound with the same key, press type, owner and callback that OnDisable passes to
        // UnbindKey, so each enable/disable pair matches.
        if (useKey)
            InputManager.BindKey(key, IM_PRESS_TYPE.DOWN, this, OnKey);
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        // Resets the scale so a button disabled while hovered and enlarged does not stay enlarged.
        if (scaleOnMouseOver)
            transform.localScale = baseScale;

        if (useKey)
            InputManager.UnbindKey(key, IM_PRESS_TYPE.DOWN, this, OnKey);
    }

    protected void OnKey()
    {
        // Null event data makes OnPointerClick invoke onClick directly instead of going through
        // the base click handling.
        OnPointerClick(null);
    }

    //------------- EVENTS -------------

    public override void OnPointerDown(PointerEventData eventData)
    {
        // The queue check comes before the base call, so a blocked press does not even enter the
        // base pressed state.
        if (actionsQueueDependent && !ActionsHighway.IsEmpty())
            return;

        base.OnPointerDown(eventData);

        // The base call runs first so Selectable state is updated even for a non-interactable
        // button; only the callbacks and tint are skipped.
        if (!interactable)
            return;

        if (onPointerDown != null)
            onPointerDown(this);
        if (onPointerDownEvent != null)
            onPointerDownEvent.Invoke();

        SetColorForGraphics(colors.pressedColor);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (actionsQueueDependent && !ActionsHighway.IsEmpty())
            return;

        if (onPointerDragStarted != null)
            onPointerDragStarted(this);
    }

    public void OnDrag(PointerEventData eventData)
    {
    }

    public void OnEndDrag(PointerEventData eventData)
    {
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        if (actionsQueueDependent && !ActionsHighway.IsEmpty())
            return;

        if (!interactable)
            return;

        // The sound is played before any click callback; the enum value is used as an index into
        // SOUNDS.sounds.
        SoundController.PlaySound(SOUNDS.sounds[(int)targetSound], 1f, false);

        // Pointer clicks go through the base handler, which raises onClick; a key press has no
        // event data, so onClick is invoked here.
        if (eventData != null)
            base.OnPointerClick(eventData);
        else if (eventData == null && onClick != null)
            onClick.Invoke();

        if (onPointerClick != null)
            onPointerClick(this);

        // An empty or null notificationEvent sends nothing.
        if (!string.IsNullOrEmpty(notificationEvent))
            MessageSystem.Notify(EVENT_GROUPS.UI_EVENT_GROUP, EventID.New(notificationEvent));
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);

        if (!interactable)
            return;

        if (onPointerUp != null)
            onPointerUp(this);
        if (onPointerUpEvent != null)
            onPointerUpEvent.Invoke();

        SetColorForGraphics(colors.normalColor);
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        if (actionsQueueDependent && !ActionsHighway.IsEmpty())
            return;

        // The timer starts before the interactable check, so the stay callback can still fire on a
        // non-interactable button.
        if (onPointerStay != null)
            timerEvent.Start(1f, 1);

        base.OnPointerEnter(eventData);
        isMouseOver = true;

        if (!interactable)
            return;

        if (onPointerEnter != null)
            onPointerEnter(this);
        if (onPointerEnterEvent != null)
            onPointerEnterEvent.Invoke();

        if (scaleOnMouseOver)
            base.transform.localScale = baseScale * onMouseOverScaleMult;

        SetColorForGraphics(colors.highlightedColor);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        isMouseOver = false;
        // Cancelling here stops a pending stay callback from firing after the pointer has left.
        timerEvent.Cancel();

        // The scale is restored before the interactable check, so it resets even when the button
        // became non-interactable while hovered.
        if (scaleOnMouseOver)
            base.transform.localScale = baseScale;

        if (!interactable)
            return;

        if (onPointerExit != null)
            onPointerExit(this);
        if (onPointerExitEvent != null)
            onPointerExitEvent.Invoke();

        SetColorForGraphics(colors.normalColor);
    }

    protected virtual void OnPointerStay()
    {
        if (onPointerStay != null)
            onPointerStay(this);
    }

    //----------------------------------
    //------------- HELPERS ------------

    public void SetColorForGraphics(Color color)
    {
        // Null entries in the list are skipped rather than throwing.
        foreach (Graphic g in targetGraphics)
        {
            if (g == null)
                continue;
            g.color = color;
        }
    }

    public bool IsMouseOver()
    {
        Vector2 localPos;
        // Converts the mouse screen position into the rect's local space through Camera.main; with
        // a centered pivot and width 100, a local x of 30 is inside, and the hover flag can make
        // the result true even when the point is outside.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(transform, Input.mousePosition, Camera.main, out localPos);
        return transform.rect.Contains(localPos) || isMouseOver;
    }

    //----------------------------------
}
