/*
 * Keeps the list of pawns picked through a row of character buttons, capped at maxPawnsSelected.
 * Setup puts the pawns on the buttons in order, hides the unused buttons and subscribes to the
 * select and deselect events of each shown button. The overload with a condition leaves buttons
 * whose pawn fails it visible but non-interactable and unsubscribed. A selection over the cap is
 * undone by deselecting the button again. Each handled change raises the detailed events with the
 * shared selectedPawns list and then onChanged. Reset unsubscribes, deselects and empties the
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Refugees.Game.Entities;

public class UICharactersSelection : MonoBehaviour
{
	public UISelectableCharacter[] charactersBtns;
	public UIPawnCard[] pawnsCards;

	/// <summary>
	/// With the default of 1, a second selection is rejected until the first pawn is deselected.
	/// </summary>
	public int maxPawnsSelected = 1;
	[NonSerialized]
    public List<Pawn> selectedPawns = new List<Pawn>();

	public delegate bool PawnSelectionCondition(Pawn pawn);

	public event Action<UICharactersSelection, List<Pawn>, Pawn>		onCharacterSelected;
	public event Action<UICharactersSelection, List<Pawn>, Pawn>		onCharacterDeselected;
	public event Action<UICharactersSelection, List<Pawn>>				onCharacterSelectionChanged;

    public event Action                         onChanged;

    public void Setup(List<Pawn> pawns)
    {
        // Buttons and pawns are matched by index: with 5 buttons and 3 pawns, buttons 3 and 4 are
        // hidden, and pawns beyond the button count are never shown.
        for(int i = 0; i < charactersBtns.Length; ++i)
        {
            if (i >= pawns.Count)
            {
                charactersBtns[i].gameObject.SetActive(false);
            }
            else
            {
                charactersBtns[i].gameObject.SetActive(true);
				charactersBtns[i].UpdateCharacter(pawns[i]);
				charactersBtns[i].onSelectedEvent += UICharactersSelection_onSelectedEvent;
				charactersBtns[i].onDeselectedEvent += UICharactersSelection_onDeselectedEvent;
		    }
        }

        OnChanged();
	}

	public void Setup(List<Pawn> pawns, PawnSelectionCondition condition)
	{
		for (int i = 0; i < charactersBtns.Length; ++i)
		{
			if (i >= pawns.Count)
			{
				charactersBtns[i].gameObject.SetActive(false);
			}
			else
			{
				charactersBtns[i].gameObject.SetActive(true);
				charactersBtns[i].UpdateCharacter(pawns[i]);

				// Only pawns that pass the condition get handlers, so clicks on the other buttons
				// never reach selectedPawns.
				if (condition(pawns[i]))
				{
					charactersBtns[i].onSelectedEvent += UICharactersSelection_onSelectedEvent;
					charactersBtns[i].onDeselectedEvent += UICharactersSelection_onDeselectedEvent;
				}
				else
                {
					charactersBtns[i].interactable = false;
				}
			}
		}

		OnChanged();
	}

	private void UICharactersSelection_onDeselectedEvent(UISelectableCharacter brn, Pawn pawn)
    {
		// List.Remove returns false for a pawn not in the list and changes nothing, but the events
		// below still fire.
		selectedPawns.Remove(pawn);

		if(onCharacterDeselected != null)
        {
			onCharacterDeselected(this, selectedPawns, pawn);
		}

		if(onCharacterSelectionChanged != null)
        {
			onCharacterSelectionChanged(this, selectedPawns);
		}

        OnChanged();
	}

    private void UICharactersSelection_onSelectedEvent(UISelectableCharacter btn, Pawn pawn)
    {
        // Example: with maxPawnsSelected 2 and two pawns already chosen, a third click calls
        // btn.Deselect() and the list stays at two.
        if (selectedPawns.Count < maxPawnsSelected)
        {
            selectedPawns.Add(pawn);

			if(onCharacterSelected != null)
            {
				onCharacterSelected(this, selectedPawns, pawn);
            }
		}
        else
        {
			btn.Deselect();
        }

		// This fires even when the selection was rejected, so listeners receive the unchanged
		// list.
		if (onCharacterSelectionChanged != null)
		{
			onCharacterSelectionChanged(this, selectedPawns);
		}

		OnChanged();
	}

	public void Reset()
    {
		for (int i = 0; i < charactersBtns.Length; ++i)
        {
			charactersBtns[i].onSelectedEvent -= UICharactersSelection_onSelectedEvent;
			charactersBtns[i].onDeselectedEvent -= UICharactersSelection_onDeselectedEvent;

			// The handlers are removed before Deselect runs, so any deselect event it raises no
			// longer reaches this component; the list is then cleared in one step.
			if (charactersBtns[i].selected)
            {
				charactersBtns[i].Deselect();
            }
		}

        selectedPawns.Clear();

		OnChanged();
	}

    private void OnChanged()
    {
		if(onChanged != null)
        {
            onChanged();
        }
    }
}
