/*
 * A clickable dialogue text line whose color is set every frame from its interactable flag and
 * hover state. When it carries an answer index, the number key Alpha1 + answerID is bound to the
 * same click path. A pointer click or that key goes through OnPointerClick, which calls onClick
 * and releases the key binding.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIDialogueLine : UIText, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
	[NonSerialized]
	public int    answerID = -1;
	public bool   interectable;

	public Color normalColor;
	public Color highlightedColor;
	public Color disabledColor;

	public bool mouseOver { get; private set; }
	
	private bool inputBinded;

	public Action<UIDialogueLine>     onClick; 

	protected override void Awake()
    {
		base.Awake();
		ignoreLocalization = true;
	}

	protected override void Start()
    {
		base.Start();
		
		// The window sets answerID right after AddComponent, before Start runs, so Start sees the
		// real index; lines without an answer keep -1 and bind no key.
		if (answerID >= 0)
		{
            BindInput();
		}
	}

    private void BindInput()
    {
		if (!inputBinded)
		{
			// Example: answerID 0 maps to Alpha1 and answerID 2 maps to Alpha3.
			InputManager.BindKey((KeyCode)((int)KeyCode.Alpha1 + answerID), IM_PRESS_TYPE.DOWN, this, OnKey);
			inputBinded = true;
		}
	}

	private void UnbindInput()
	{
		if(inputBinded)
		{
			InputManager.UnbindKey((KeyCode)((int)KeyCode.Alpha1 + answerID), IM_PRESS_TYPE.DOWN, this, OnKey);
		}
    }

	void OnKey()
    {
		// The key path passes null event data; OnPointerClick does not read it.
		OnPointerClick(null);
    }

	protected override void OnDisable()
	{
		base.OnDisable();

		UnbindInput();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // A line that is not interactable ignores clicks, including its number key.
        if (!interectable)
            return;

		// This white lasts only until the next Update, which sets the color again from the flags.
		color = Color.white;

        if (onClick != null)
            onClick(this);

        UnbindInput();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        mouseOver = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        mouseOver = false;
    }

    /// <summary>
    /// The color is reapplied every frame, so any color set directly on the line elsewhere is
    /// overwritten.
    /// </summary>
    void Update()
    {
        if(interectable)
        {
            if(mouseOver)
            {
                color = highlightedColor;
            }
            else
            {
                color = normalColor;
            }
        }
        else
        {
            color = disabledColor;
        }
    }
}
