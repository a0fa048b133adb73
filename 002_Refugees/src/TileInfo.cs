/*
 * Plain data record of one map tile: grid location, type, environment and a tag list that starts
 * empty.
 */
using Refugees.Common.Types;
using System.Collections.Generic;

public class TileInfo
{
    public IntVector2 location; 
    public TILE_TYPE type;
    public TILE_ENVIORMENT enviorment;
    public List<string> tags = new List<string>();

    public TileInfo() { }
    public TileInfo(IntVector2 location)
    {
        this.location = location;
    }
}
