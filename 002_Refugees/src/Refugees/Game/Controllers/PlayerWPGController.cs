/*
 * Relays the player group's movement to the world message group as player events. During the
 * player's own turn it also clears fog of war and opens world points around the group after each
 * step. The relay hooks last from OnEnable to OnDisable, while the OnMove hook exists only between
 * StartTurn and EndTurn.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Refugees.Game.Controllers
{
    public class PlayerWPGController : WPGController
    {
        private void OnEnable()
        {
            this.groupComponent.m_onMovedTo += this.onMovedTo;
            this.groupComponent.m_onMoveTo += this.onMoveTo;
            this.groupComponent.m_onStop += this.onStop;
        }

        private void OnDisable()
        {
            this.groupComponent.m_onMovedTo -= this.onMovedTo;
            this.groupComponent.m_onMoveTo -= this.onMoveTo;
            this.groupComponent.m_onStop -= this.onStop;
        }

        private void onMovedTo(Tile from, Tile to)
        {
            MessageSystem.Notify(EVENT_GROUPS.WORLD_EVENT_GROUP, EVENTS.PLAYER_MOVED);
        }

        private void onMoveTo(Tile to)
        {
            // Sends PLAYER_MOVE, lets the group react to the game move, then sends GAME_MOVE.
            MessageSystem.Notify(EVENT_GROUPS.WORLD_EVENT_GROUP, EVENTS.PLAYER_MOVE);
            this.Target.OnGameMove(null);
            MessageSystem.Notify(EVENT_GROUPS.WORLD_EVENT_GROUP, EVENTS.GAME_MOVE);
        }
        
        private void onStop()
        {
            MessageSystem.Notify(EVENT_GROUPS.WORLD_EVENT_GROUP, EVENTS.PLAYER_STOPED);
        }

        private void ClearView()
        {
            FogOfWar fow = FogOfWar.GetInstance();

            if (fow != null)
            {
                // World points use a radius one less than the fog: a view radius of 3 clears fog
                // at 3 and opens points at 2.
                int viewRadius = this.Target.GetViewRadius();
                FogOfWar.GetInstance().ClearView(this.Target.woldLocation, viewRadius);
                FogOfWar.GetInstance().UpdateView();

                WorldPointsRule worldPointsRule = RefugeesGame.GetRules().GetRule<WorldPointsRule>();

                if (worldPointsRule != null)
                {
                    List<Tile> viewTiles = Map.GetInstance().GetInRadius(this.Target.woldLocation, viewRadius - 1);

                    foreach (Tile tile in viewTiles)
                    {
                        worldPointsRule.OpenPoint(tile.location);
                    }
                }
            }
        }

        public override void StartTurn()
        {
            base.StartTurn();

            MessageSystem.Notify(EVENT_GROUPS.WORLD_EVENT_GROUP, EVENTS.PLAYER_START_TURN);

            // With no group the turn ends at once, before OnMove is hooked; removing an unhooked
            // handler in EndTurn does nothing.
            if (this.Target == null)
            {
                this.EndTurn();
                return;
            }

            this.groupComponent.m_onMoveTo += this.OnMove;
            this.ClearView();
        }

        public override void EndTurn()
        {
            // Removed here so the view is cleared only during the player's own turn.
            this.groupComponent.m_onMoveTo -= this.OnMove;
            base.EndTurn();
            MessageSystem.Notify(EVENT_GROUPS.WORLD_EVENT_GROUP, EVENTS.PLAYER_END_TURN);
        }

        void OnMove(Tile tile)
        {
            this.ClearView();
        }
    }
}
