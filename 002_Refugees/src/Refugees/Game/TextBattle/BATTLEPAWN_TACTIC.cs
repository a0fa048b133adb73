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
        // The rules' name for HIDE: hiding takes the spot's defense, rolls half of it and takes half damage.
        COWARDICE = HIDE
    }
}
