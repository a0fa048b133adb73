using UnityEngine;

/// <summary>
/// Pawn slot of a PawnSelection; the pawn is shown on pawnInfo, and a null obj shows the card
/// empty.
/// </summary>
public class SelectablePawn : SelectableObject<Refugees.Game.Entities.Pawn>
{
    public UIPawnCard pawnInfo;

    public override void UpdateObject()
    {
        base.UpdateObject();

        if (pawnInfo != null)
        {
            pawnInfo.associatedPawn = obj;
            pawnInfo.UpdateCardInfo();
        }
    }
}
