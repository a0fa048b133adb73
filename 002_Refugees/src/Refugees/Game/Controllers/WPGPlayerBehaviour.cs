/*
 * Turns the player's mouse clicks into moves. A first click on a tile plans and draws a path, a
 * second click on that path's end tile starts the walk, and a click on the group's own tile clears
 * the plan. Update handles input only when no actions are queued, a controller is attached and the
 * group is idle. A click counts only if the mouse did not drag and is not over UI. Each left click
 * then notifies PLAYER_PATH_CHANGED and calls onPathUpdate.
 */
using Refugees.Pathfinding;
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Refugees.Game.Controllers
{
    public class WPGPlayerBehaviour : WPGBehaviour
    {
        /// <summary>
        /// Sum of the x and y mouse motion while the left button is held; a release counts as a
        /// click only while this is zero.
        /// </summary>
        float mouseDelta = 0;
        Path selectedPath;

        public WorldPathRenderer pathRenderer;
        Vector3 clickedPosition;
        public LayerMask mask;
        WorldPG groupComponent;
        Transform groupComponentTransform;
        public Action onPathUpdate;

        public override void Attach(WPGController controller)
        {
            base.Attach(controller);

            groupComponent = controller.groupComponent;
            groupComponent.m_onMoveTo += OnMoveTo;
            groupComponentTransform = groupComponent.transform;
        }

        public override void Detach()
        {
            // Clearing groupComponentTransform makes Update return at once until the next Attach.
            groupComponent.m_onMoveTo -= OnMoveTo;
            groupComponent = null;
            groupComponentTransform = null;
            base.Detach();
        }

        void OnMoveTo(Tile tile)
        {   
            // Takes the walker's current path each time a step starts, so the drawing follows what
            // is being walked.
            this.selectedPath = target.groupComponent.path;

            if (this.pathRenderer != null)
            {
                this.pathRenderer.UpdateLineRenderer(target.groupComponent.currentTile, selectedPath);
            }
        }

        public void Update()
        {
            if (!ActionsHighway.IsEmpty() || this.target == null || this.groupComponentTransform == null)
            {
                return;
            }

            if (this.pathRenderer != null)
            {
                // The path is drawn even while the group moves; the early return for a busy group
                // comes after this.
                this.pathRenderer.DrawPath(this.groupComponentTransform.position, this.clickedPosition, this.selectedPath);
            }

            if (this.target.groupComponent.IsBusy() || this.target.groupComponent.IsMoving())
            {
                return;
            }

            if (InputManager.IsMouseButton(0))
            {
                mouseDelta += InputManager.GetMouseDelta().x + InputManager.GetMouseDelta().y;
            }

            if (InputManager.IsMouseButtonUp(0) && mouseDelta == 0 && !EventSystem.current.IsPointerOverGameObject())
            {
                OnClick(0);
            }

            // Reset after the click check so that a drag blocks only its own release.
            if (InputManager.IsMouseButtonUp(0))
            {
                mouseDelta = 0;
            }
        }

        void OnClick(int btn)
        {
            if (btn == 0)
            {   
                Ray ray = UnityEngine.Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;

                if (Physics.Raycast(ray, out hit, Mathf.Infinity, (int)mask))
                {
                    clickedPosition = hit.point;
                    Tile tile = hit.transform.GetComponent<Tile>();

                    // Clicking the group's own tile drops the plan and sets the walker's path to
                    // empty.
                    if (tile != null && this.target.groupComponent.currentTile == tile)
                    {
                        this.selectedPath = Path.Empty;
                        this.target.groupComponent.path = this.selectedPath;

                        if (this.pathRenderer != null)
                        {
                            this.pathRenderer.UpdateLineRenderer(target.groupComponent.currentTile, selectedPath);
                        }
                    }
                    else if (tile != null && this.selectedPath && this.selectedPath.GetLastPoint() == tile)
                    {
                        Path pathClone = new Path(this.selectedPath);

                        if (pathClone.Count > 0)
                        {
                            int index;
                            // Leading points are removed while the current tile is still in the
                            // copy. With A, B, C and the group on B, first A and then B go, and
                            // the walk is C.
                            while (pathClone.Contains(this.target.groupComponent.currentTile, out index))
                            {
                                pathClone.RemovePointAt(0);
                            }

                            this.target.groupComponent.MoveAlong(pathClone);
                        }
                    }
                    else if (tile != null)
                    {
                        // Any other tile is planned from the current tile. An empty result is
                        // stored as Path.Empty and drawn, so a failed search clears the old plan.
                        Path path = Pathfinding.Pathfinding.FindPath(this.target.groupComponent.currentTile, tile);

                        if (path.Count > 0)
                        {
                            this.selectedPath = path;
                        }
                        else
                        {
                            this.selectedPath = Path.Empty;
                        }

                        if (this.pathRenderer != null)
                        {
                            this.pathRenderer.UpdateLineRenderer(target.groupComponent.currentTile, selectedPath);
                        }
                    }
                }

                // Sent after every left click, including one whose ray hits nothing.
                MessageSystem.Notify(EVENT_GROUPS.WORLD_EVENT_GROUP, EVENTS.PLAYER_PATH_CHANGED);


                if (this.onPathUpdate != null)
                {
                    this.onPathUpdate();
                }
            }
        }

        public Path GetSelectedPath()
        {
            return this.selectedPath;
        }
    }
}
