/*
 * A clickable character card that toggles selection on each interactable click and shows a frame
 * image while selected. It reports each change with both the slot and its pawn.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Refugees.Game.Entities;
using UnityEngine.UI;

public class UISelectableCharacter : UIButton
{
    [NonSerialized]
    public int ID;
    [NonSerialized]
    public Pawn pawn;
    public UIPawnCard card;
    public Image frameSelectedImage;
    [NonSerialized]
    public bool selected;

    public event Action<UISelectableCharacter, Pawn> onSelectedEvent;
    public event Action<UISelectableCharacter, Pawn> onDeselectedEvent;

    public void UpdateCharacter(Pawn pawn)
    {
        // A null pawn is ignored, so the pawn and card bound earlier stay unchanged.
        if (pawn != null)
        {
            this.pawn = pawn;

            // The card is optional; when it is present it is pointed at the pawn and refreshed.
            if (card != null)
            {
                card.associatedPawn = pawn;
                card.UpdateCardInfo();
            }
        }
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);

        if(interactable == false)
        {
            return;
        }

        if(selected == false)
        {
            Select();
        }

        else
        {
            Deselect();
        }
    }

    public void Select()
    {
        // The state and the frame change before the listeners run, so handlers see the slot
        // already selected.
        selected = true;

        if (frameSelectedImage != null)
        {
            frameSelectedImage.enabled = true;
        }

        if(onSelectedEvent != null)
        {
            onSelectedEvent(this, pawn);
        }
    }

    public void Deselect()
    {
        selected = false;

        if (frameSelectedImage != null)
        {
            frameSelectedImage.enabled = false;
        }

        if (onDeselectedEvent != null)
        {
            onDeselectedEvent(this, pawn);
        }
    }
}
