/*
 * Character selection screen. Start loads every pawn entity, keeps those tagged "player", sorts
 * unlocked ones first, instantiates them, unloads the loaded data and builds one grid button per
 * pawn. Clicking a grid button focuses that pawn, highlighting it and showing its info card; the
 * toggle button adds the focused pawn to the group or removes it, up to GROUP_MAX_PAWNS.
 * UpdateView refreshes the group slots and button states. Done works only when the group is full:
 * it deletes and unloads every unchosen pawn, then calls onDone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using Refugees.Game;
using Refugees.Game.Entities;

public class UICharacterSelection : MonoBehaviour
{
	[NonSerialized]
	[HideInInspector]
	public CharactersSelection selection;

	public RectTransform gridRT;

	public SelectablePawn pawnBtnInstance;
	SelectablePawn[] pawnBtns;
	public Image[] selectedPawns;

	public Sprite deselectedPawnSprite;
	public Sprite lockedPawnIcon;

	public UIPawnCard pawnInfo;

	public UIButton continueButton;
	public UIButton togglePawnButton;

	public Sprite pawnHoverHighligthSprite;
	public Sprite pawnSelectedHighightSprite;

	Dictionary<UIButton, int> buttonsIndexMap;


	int _lastPawnIndex;

	public System.Action onDone;

	HashSet<UIButton> buts = new HashSet<UIButton>();

	// Sorting algo
	/////////////////
	int ComparePawns( Pawn lhs, Pawn rhs)
	{
        bool lhsUnlocked = PawnUnlockersManager.IsPawnUnlocked(lhs.dataID);
		bool rhsUnlocked = PawnUnlockersManager.IsPawnUnlocked(rhs.dataID);
		if(lhsUnlocked == rhsUnlocked)
		{
			return 0;
		}

		if(rhsUnlocked)
		{
			return -1;
		}
		
		return 1;
	}

	/// <summary>
	/// Bubble sort from the end to the start, swapping a locked pawn that sits before an unlocked
	/// one, repeated until a pass makes no swap. Pawns with equal state are never swapped, so each
	/// group keeps its order. Example: [L,U,U] becomes [U,L,U], then [U,U,L].
	/// </summary>
	void SortPawns( Pawn[] pawns)
	{
		bool swapped = false;
		do
		{
			swapped = false;
			for(int i = pawns.Length-1;i >=1 ; --i)
			{
				Pawn lhs = pawns[i-1];
				Pawn rhs =  pawns[i];

				int compRes = ComparePawns(lhs, rhs);
				if( compRes == 0)
				{
					continue;
				}

				if(compRes < 0)
				{
					pawns[i] = lhs;
					pawns[i-1] = rhs;
					swapped = true;
				}
			}
		} while( swapped );
	}
	//////////////

	void Start ()
	{
        Pawn[] loadedPawns = EntityManager.LoadAll<Pawn>();

        Pawn[] allPawns = loadedPawns.Where((p) => p.tags.Contains("player")).ToArray();

        SortPawns(allPawns);

		for(int i = 0;i<allPawns.Length;i++)
		{
			// Each template is replaced by a live instance before all loaded data, including pawns
			// that were not tagged "player", is unloaded.
			allPawns[i] = EntityManager.Instantiate<Pawn>(allPawns[i]);
		}
		
		for(int i = 0;i<loadedPawns.Length;i++)
		{
			EntityManager.UnloadEntity(loadedPawns[i].dataID);
		}

		selection = new CharactersSelection(CONSTANTS.GROUP_MAX_PAWNS, allPawns);

		buttonsIndexMap = new Dictionary<UIButton, int>();

		pawnBtns = new SelectablePawn[selection.AllPawns.Length];
		for(int i = 0;i<pawnBtns.Length;i++)
		{
			Pawn pawn = selection.AllPawns[i];
			SelectablePawn buttonImage = Instantiate<GameObject>( pawnBtnInstance.gameObject ).GetComponent<SelectablePawn>();
			buttonImage.transform.SetParent(gridRT, false);

			buttonImage.obj = pawn;
			buttonImage.UpdateObject();

			pawnBtns[i] = buttonImage;
			buttonImage.onPointerUp += OnPawnClick;
			// Maps each button to its pawn index so that clicks can be resolved.
			buttonsIndexMap.Add(buttonImage, i);

			// Locked pawns are drawn in black.
			if(!PawnUnlockersManager.IsPawnUnlocked(pawn.dataID))
			{
				buttonImage.pawnInfo.avatarImageComponent.color = Color.black;
				buttonImage.pawnInfo.SetColorForGraphics(Color.black);
			}
		}
		// The template button is hidden once it has been cloned.
		pawnBtnInstance.gameObject.SetActive(false);

		continueButton.onClick.AddListener( Done );
		togglePawnButton.onClick.AddListener( OnTogglePawnButton );

		SelectPawn(0);

		UpdateView();
	}

	void DeselectPawn( int pawnIndex )
	{
		UIElementsHilghlight.Deselect( pawnBtns[pawnIndex].transform );
	}

	void SelectPawn( int pawnIndex )
	{
		_lastPawnIndex = pawnIndex;

		pawnInfo.associatedPawn = selection.AllPawns[pawnIndex];
		pawnInfo.UpdateCardInfo();

		UIElementsHilghlight.Select( pawnBtns[pawnIndex].transform, pawnHoverHighligthSprite, Color.white, Image.Type.Sliced, null, UIElementsHilghlight.AnimationType.none );
    }


	void OnPawnClick( UIButton button )
	{
		// The previous highlight is removed before the new pawn is focused.
		DeselectPawn(_lastPawnIndex);
		SelectPawn(buttonsIndexMap[button]);

		UpdateView();
	}



	/// <summary>
	/// A selected pawn is removed and its grid button cleared; an unselected one is added only
	/// while fewer than GROUP_MAX_PAWNS are chosen, otherwise nothing changes.
	/// </summary>
	void TogglePawn( int pawnIndex )
	{
		SelectablePawn pawnImage = pawnBtns[pawnIndex];
		if( selection.IsSelected(pawnIndex) == true )
		{
			pawnImage.obj = null;
			selection.DeselectPawn(pawnIndex);
		}
		else if( selection.PawnsSelected() < CONSTANTS.GROUP_MAX_PAWNS )
		{
			pawnImage.obj = selection.AllPawns[pawnIndex];
			selection.SelectPawn(pawnIndex);
		}
		pawnImage.UpdateObject();
		
		UpdateView();
	}

	void OnTogglePawnButton()
	{
		TogglePawn(_lastPawnIndex);

		UpdateView();
	}

	public void UpdateView()
	{
		for (int i = 0; i < selectedPawns.Length; i++)
		{
			Image image = selectedPawns[i];

			// Slots fill in selection order: slot i shows the i-th chosen pawn and the rest show
			// the empty sprite.
			if (selection.PawnsSelected() > i)
			{
				image.sprite = selection.AllPawns[selection.selectedPawns[i]].sprite;
			}
			else
			{
				image.sprite = deselectedPawnSprite;
			}
		}

		Pawn current = selection.AllPawns[_lastPawnIndex];

		bool done = selection.PawnsSelected() == selection.targetPawnsAmount;
		bool selected = selection.IsSelected(_lastPawnIndex);
        bool unlocked = PawnUnlockersManager.IsPawnUnlocked(current.dataID);

		continueButton.interactable = done;
		// The toggle works only for unlocked pawns, and when the group is full only for pawns
		// already chosen, so they can be removed. Example: with a full group, an unchosen pawn
		// gets a disabled button with the "group full" label.
		togglePawnButton.interactable = (!done || selected ) && unlocked;
		
		if( !selected && done )
		{
			togglePawnButton.text.localizationID = new LText("ui_characters_selection_group_full");
		}
		else if( !selected )
		{
			togglePawnButton.text.localizationID = new LText("ui_characters_selection_add_pawn_to_group");
		}
		else
		{
			togglePawnButton.text.localizationID = new LText("ui_characters_selection_remove_pawn_from_group");
		}
	}

	void Done()
	{
		if (selection.PawnsSelected() != selection.targetPawnsAmount)
			return;

		// Unchosen instances are deleted and their data unloaded; the chosen ones stay alive for
		// onDone.
		for( int i = 0; i < selection.AllPawns.Length; ++i )
		{
			if( selection.selectedPawns.Contains( i ) == false )
			{
				EntityManager.DeleteInstance( selection.AllPawns[i] );
				EntityManager.UnloadEntity( selection.AllPawns[i].dataID );
			}
		}

		if( onDone != null )
			onDone();
	}

	/// <summary>
	/// Stores the chosen pawns as indices into AllPawns plus a separate count. SelectPawn does not
	/// check for duplicates, so callers check IsSelected first, as TogglePawn does; DeselectPawn
	/// lowers the count only when an index was actually removed.
	/// </summary>
	public class CharactersSelection
	{
		public List<int> selectedPawns;
		public Pawn[] AllPawns;

		int selectedPawnsAmount;
		public int targetPawnsAmount;

		public CharactersSelection(int targetPawnsAmount, Pawn[] allPawns)
		{
			this.targetPawnsAmount = targetPawnsAmount;
			this.AllPawns = allPawns;
			selectedPawns = new List<int>();
		}

		public void SelectPawn(int pawn)
		{
			selectedPawns.Add(pawn);

			selectedPawnsAmount++;
		}

		public void DeselectPawn(int pawn)
		{
			if (selectedPawns.Remove(pawn))
			{
				selectedPawnsAmount--;
			}
		}

		public bool IsSelected(int index)
		{
			return selectedPawns.Contains(index);
		}

		public int PawnsSelected()
		{
			return selectedPawnsAmount;
		}
	}
}
