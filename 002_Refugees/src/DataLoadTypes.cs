using UnityEngine;


public enum DATA_LOAD_TYPE : int
{
    RESOURCES = 0x00,
    LIBRARY = 0x01,
    EXTERNAL = 0x02,
}

/// <summary>
/// The values are powers of two, which would allow them to be combined as flags.
/// </summary>
public enum TILE_TYPE : int
{
    // As a walk type (RANDOM_LOCATION's tile filter): no restriction, so it shares a flag with every tile type.
    NONE = UNWALKBALE | SLOW | NORMAL,
    UNWALKBALE = 2,
    SLOW = 4,
    NORMAL = 0x08
}

public enum POINT_TYPE : int
{
    LOOT = 0,
    QUEST = 1,
    TRADE = 2
}

public enum TILE_ENVIORMENT : int
{
    FORSET,
    CITY
}
