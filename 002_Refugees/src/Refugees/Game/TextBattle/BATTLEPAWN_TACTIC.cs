using UnityEngine;
using UnityEngine.UI;
using Refugees.Game;


namespace Refugees.Game.TextBattle
{
    /// <summary>
    /// Tactics a battle pawn can use; order fixes the integer values.
    /// </summary>
    public enum BATTLEPAWN_TACTIC
    {
        HIDE,
        BRUTEFORCE,
        STEALTH,
        COWARDICE
    }
}
