/*
 * Moves a pawns group across tiles one step at a time. MoveAlong starts a coroutine that calls
 * MoveTo for each path point; MoveTo sets the group's world location and fires m_onMoveTo at once.
 * The coroutine then runs ProcessPosition at the end of each frame until the transform reaches the
 * tile, and ProcessPosition commits currentTile and calls OnMovedTo, which sends the moved events
 * and m_onMovedTo. The reached point moves from path to walkedPath. Stop sets a flag that halts
 * motion and ends the walk before the next point.
 */
using Refugees.Camera;
using Refugees.Common.Types;
using Refugees.Game.Entities;
using Refugees.Pathfinding;
using System;
using System.Collections;
using UnityEngine;

namespace Refugees.Game.Controllers
{
    public class WorldPG : MonoBehaviour
    {
        /// <summary>
        /// The current tile the player's on.
        /// </summary>
        public Tile currentTile
        {
            get;
            private set;
        }

        [NonSerialized]
        public PawnsGroup target;
        
        /// <summary>
        /// When created, contains a path returned by the <see cref="Pathfinding.Pathfinding"/> class.
        /// </summary>
        public Path path;
        /// <summary>
        /// Created in Start and appended to by the coroutine as each point is reached.
        /// </summary>
        public Path walkedPath;
        public float moveSpeed;
        [NonSerialized]
        public bool awaitQueue = true;
        private bool display = false;
        private FogOfWar fow;

        private CameraController cameraController;
        private Map map;

        // The tile that is being moved towards.
        public Tile targetTile
        {
            get;
            private set;
        }

        // The tile that was started from.
        public Tile startTile
        {
            get;
            private set;
        }

        public bool focusCameraOnStart = false;

        bool stop = false;
        /// <summary>
        /// Set by Stop and cleared by the next OnMovedTo; read through WasStoped.
        /// </summary>
        bool wasStopped = false;

        bool moving = false;

        public bool cameraFollow;

        Vector3 movingDirection;

        public Action<Tile> m_onMoveTo;
        public Action<Tile, Tile> m_onMovedTo;
        public Action m_onStop;
        
        protected virtual void Start()
        {
            fow = FogOfWar.GetInstance();
            cameraController = CameraController.GetInstance();
            map = Map.GetInstance();
            walkedPath = new Path();
            // Snaps to the tile of the group's world location before startTile is taken from it.
            UpdateCurrentPosition();

            if (focusCameraOnStart)
            {   
                Vector3 camPos = cameraController.transform.position;
                Vector3 selfPos = this.transform.position;
                camPos.x = selfPos.x;
                camPos.z = selfPos.z;
                cameraController.transform.position = camPos;
            }

            this.ResetStartTile();
        }

        public void UpdateCurrentPosition()
        {
            if (this.map != null)
            {   
                this.currentTile = map.GetTileByLocation(this.target.woldLocation);
            }
            
            if (this.currentTile != null)
            {
                this.transform.position = this.currentTile.GetCenterWorld();
            }
        }

        public void ResetStartTile()
        {
            startTile = currentTile;
        }

        /// <summary>
        /// Returns false once the tile is reached, when either tile is missing, after Stop, or
        /// within 0.05 times timeScale of the target centre, so faster time widens the snap
        /// distance.
        /// </summary>
        private bool ShouldMove()
        {
            if (this.currentTile == targetTile)
            {
                return false;
            }

            if (this.targetTile == null)
            {
                return false;
            }

            if (this.currentTile == null)
            {
                return false;
            }

            if (stop)
            {
                return false;
            }

            float dist = Vector3.Distance(this.transform.position, targetTile.GetCenterWorld());
           
            if (dist < 0.05f * Time.timeScale)
            {
                return false;   
            }

            return true;
        }

        public virtual void ProcessPosition()
        {
            if (awaitQueue && !ActionsHighway.IsEmpty())
            {
                return;
            }

            bool should_move = false;

            should_move = ShouldMove();

            if (should_move)
            {
                if (fow != null)
                {
                    // When the fog reports IsEmpty for the current tile the group glides;
                    // otherwise it jumps straight to the target centre.
                    this.display = fow.IsEmpty(currentTile.location);
                }
                else
                {
                    display = true;
                }

                if (display)
                {   
                    this.movingDirection = (targetTile.GetCenterWorld() - this.transform.position).normalized;
                    // Speed is divided by the target tile's walk cost: moveSpeed 2, cost 2 and a
                    // 0.02 s frame move the group 0.02 units. The camera lerps toward the group
                    // with the same factor.
                    this.transform.position += this.movingDirection * Time.deltaTime * moveSpeed / targetTile.GetWalkCost();

                    if (cameraFollow && cameraController != null)
                    {
                        Vector3 camPos = cameraController.transform.position;
                        camPos.x = Mathf.Lerp(camPos.x, this.transform.position.x, Time.deltaTime * moveSpeed / targetTile.GetWalkCost());
                        camPos.z = Mathf.Lerp(camPos.z, this.transform.position.z, Time.deltaTime * moveSpeed / targetTile.GetWalkCost());

                        cameraController.transform.position = camPos;
                    }
                }
                else
                {
                    this.transform.position = targetTile.GetCenterWorld();
                }
            }

            // Commits the step once ShouldMove is false with a target pending. Because Stop makes
            // ShouldMove false, a stopped step is also committed here when this part runs, landing
            // on the tile being entered.
            if (!ShouldMove() && this.targetTile != null && this.currentTile != targetTile)
            {
                Tile oldTile = currentTile;
                currentTile = targetTile;
                OnMovedTo(oldTile, targetTile);
            }
        }

        public void MoveTo(Tile tile)
        {
            // The group's world location changes as the step starts, before the transform has
            // moved.
            target.woldLocation.Value = tile.location;
            this.targetTile = tile;

            if (this.m_onMoveTo != null)
            {
                this.m_onMoveTo(tile);
            }
        }

        /// <summary>
        /// Each call starts a new coroutine; overlapping calls would run two walkers on the same
        /// path. A stop asked for while no walk ran does not hold up this one.
        /// </summary>
        public void MoveAlong(Path path)
        {
            this.stop = false;
            this.path = path;
            this.StartCoroutine(_moveAlongPath());
        }

        public void Stop()
        {
            // m_onStop fires only when the flag goes from clear to set; repeated calls still reset
            // moving and set wasStopped.
            if (!this.stop)
            {
                this.stop = true;

                if (this.m_onStop != null)
                {
                    this.m_onStop();
                }
            }

            moving = false;
            wasStopped = true;
        }

        protected virtual void OnMovedTo(Tile from, Tile to)
        {   
            if (wasStopped)
            {
                wasStopped = false;
            }

            // moving ends when the reached tile is the path's last point or when there is no path.
            if (path && path.GetLastPoint() == to || !path)
            {
                moving = false;
            }

            this.target.listeners.Notify(this.target, null, EVENTS.PAWNS_GROUP_MOVED);
            this.target.OnGroupMoved(null);

            MessageSystem.Notify(EVENT_GROUPS.WORLD_EVENT_GROUP, EVENTS.MAP_UPDATE);
            MessageSystem.Notify(EVENT_GROUPS.WORLD_EVENT_GROUP, EVENTS.PAWNS_GROUP_MOVED);
            this.transform.position = to.GetCenterWorld();
            // targetTile is cleared before m_onMovedTo so that handlers see no step pending.
            this.targetTile = null;

            if (this.m_onMovedTo != null)
            {
                this.m_onMovedTo(from, to);
            }
        }

        public virtual bool IsBusy()
        {
            if (ShouldMove())
            {
                return true;
            }

            return false;
        }
        
        public bool CanMove()
        {
            if (this.target == null)
            {
                return false;
            }

            return true;
        }

        bool ShoudStop()
        {
            // Consumes the stop flag: it returns true once and clears it, so the coroutine ends
            // and the next MoveAlong starts unstopped.
            if (stop)
            {
                stop = false;
                moving = false;
                return true;
            }

            return false;
        }

        #region Coroutine methods

        IEnumerator _moveAlongPath()
        {
            while(path.Count > 0 && !ShoudStop())
            {
                MoveTo(path[0]);
                moving = true;

                do
                {
                    yield return new WaitForEndOfFrame();
                    ProcessPosition();
                }
                while (ShouldMove());

                moving = false;

                // Guarded in case path was replaced or emptied during the step, for example by
                // being set to Path.Empty.
                if (path && path.Count > 0)
                {
                    this.walkedPath.AddPoint(path[0]);
                    path.RemovePointAt(0);
                }
            }

            moving = false;
            // Realigns to the tile of the world location, which MoveTo set for the last point
            // started.
            UpdateCurrentPosition();
        }

        #endregion

        public bool WasStoped()
        {
            return this.wasStopped;
        }

        public bool IsMoving()
        {
            return this.moving;
        }
    }
}
