/*
 * Tile whose neighbours are set explicitly, read by MetroMap.GetNeighbors.
 */
using UnityEngine;

public class MetroTile : Tile
{
    public MetroTile[] neighbours;
}
