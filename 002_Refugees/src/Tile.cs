/*
 * Scene component for one map tile, carrying its grid location, type, environment and tags, plus
 * scratch fields written by the A* search.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Refugees.Common.Types;
using Refugees.EditorAttributes;
using Refugees.Util;
using Refugees.Game;
using Refugees.UI;

public class Tile : MonoBehaviour
{
    [NonReflectable]
    public IntVector2 location;
    public TILE_TYPE type;
    /// <summary>
    /// Scratch values set by Pathfinding; NonSerialized keeps them out of Unity serialization.
    /// </summary>
    [NonSerialized]
    public int gCost;
    [NonSerialized]
    public int hCost;
    [NonSerialized]
    public Tile parent;
    public TILE_ENVIORMENT enviormentType;
    public List<string> tags = new List<string>();

    public int fCost
    {
        get
        {
            return gCost + hCost;
        }
    }

    public virtual Vector3 GetCenterWorld()
    {
        // Adds half a unit in x and z to transform.position.
        return transform.position + new Vector3(0.5f, 0, 0.5f);
    }

    public int GetWalkCost()
    {
        switch (type)
        {
            case TILE_TYPE.NORMAL:
                return CONSTANTS.WALK_COST_NORMAL;
            case TILE_TYPE.SLOW:
                return CONSTANTS.WALK_COST_SLOW;
        }
        // Any type other than NORMAL or SLOW costs 0.
        return 0;
    }
}
