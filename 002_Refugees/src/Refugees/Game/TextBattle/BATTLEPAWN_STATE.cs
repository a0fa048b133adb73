/*
 * Six states a battle pawn can be in, from idle and battle through hiding and awaiting to dead.
 */
using UnityEngine;
using UnityEngine.UI;
using Refugees.Game;


namespace Refugees.Game.TextBattle
{
    public enum BATTLEPAWN_STATE
    {
        IDLE,
        BATTLE,
        SEARCH,
        HIDE,
        AWAIT,
        DEAD
    }
}
