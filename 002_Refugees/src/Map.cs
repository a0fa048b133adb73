using System.Collections.Generic;
using UnityEngine;
using Refugees.Common.Types;
using Refugees.Game;
using Refugees.Game.Entities;

/// <summary>
/// The scene's world map: its Tile children indexed by grid location. Subclasses give the layout.
/// </summary>
public abstract class Map : MonoBehaviour
{
    private static Map instance;

    public int width;
    public int length;
    public Sprite hexagon;
    public Tile[,] tilesGrid;
    public List<Tile> allTiles = new List<Tile>();

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Finds the map in the scene when Awake has not run yet; null if the scene has none.
    /// </summary>
    public static Map GetInstance()
    {
        if (instance == null)
        {
            instance = FindObjectOfType<Map>();
        }
        return instance;
    }

    /// <summary>
    /// Uses the Tile children placed in the scene, or generates the grid when there are none.
    /// Then writes the tiles into the current world's MapInfo (not saved, so refilled on every
    /// load) and sizes the fog to the map.
    /// </summary>
    public void Load()
    {
        allTiles.Clear();
        allTiles.AddRange(GetComponentsInChildren<Tile>(true));

        if (allTiles.Count == 0)
        {
            GenerateGrid();
        }
        else
        {
            foreach (Tile tile in allTiles)
            {
                width = Mathf.Max(width, tile.location.x + 1);
                length = Mathf.Max(length, tile.location.y + 1);
            }
            tilesGrid = new Tile[width, length];
            foreach (Tile tile in allTiles)
            {
                tilesGrid[tile.location.x, tile.location.y] = tile;
            }
        }

        GameSession session = RefugeesGame.GetCurrentSession();
        if (session != null && session.m_world != null)
        {
            List<TileInfo> tiles = new List<TileInfo>();
            foreach (Tile tile in allTiles)
            {
                TileInfo info = new TileInfo(tile.location);
                info.type = tile.type;
                info.enviorment = tile.enviormentType;
                info.tags = new List<string>(tile.tags);
                tiles.Add(info);
            }
            session.m_world.map.tiles = tiles;
        }

        FogOfWar fog = FogOfWar.GetInstance();
        if (fog != null)
        {
            fog.width = width;
            fog.length = length;
        }
    }

    public abstract void GenerateGrid();
    public abstract List<Tile> GetNeighbors(Tile tile);
    public abstract IntVector2 GetTileLocationByVectorLocation(Vector3 position);
    public abstract Vector3 GetTileWorldLocationByVectorLocation(Vector3 position);

    public bool IsLocationInBounds(IntVector2 location)
    {
        return location.x >= 0 && location.x < width && location.y >= 0 && location.y < length;
    }

    /// <summary>
    /// Null outside the map or where no tile stands.
    /// </summary>
    public Tile GetTileByLocation(IntVector2 location)
    {
        if (tilesGrid == null || !IsLocationInBounds(location))
        {
            return null;
        }
        return tilesGrid[location.x, location.y];
    }

    /// <summary>
    /// Tiles whose position lies closer than radius + 0.5 to the centre tile's, the centre
    /// included; the same measure the fog clears by.
    /// </summary>
    public List<Tile> GetInRadius(IntVector2 location, int radius)
    {
        List<Tile> result = new List<Tile>();
        Tile center = GetTileByLocation(location);
        if (center == null)
        {
            return result;
        }

        Vector3 c = center.transform.position;
        foreach (Tile tile in allTiles)
        {
            Vector3 p = tile.transform.position;
            if (Vector2.Distance(new Vector2(p.x, p.z), new Vector2(c.x, c.z)) < radius + .5f)
            {
                result.Add(tile);
            }
        }
        return result;
    }

    public List<Tile> GetTilesWithTags(string tag)
    {
        List<Tile> result = new List<Tile>();
        foreach (Tile tile in allTiles)
        {
            if (tile.tags.Contains(tag))
            {
                result.Add(tile);
            }
        }
        return result;
    }
}
