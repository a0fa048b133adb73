/*
 * Picks a random map tile at a distance from the player group and stores it in ValuesStorage.Main
 * under key. The distance range decides which tiles FindAtDistanceInDirection offers, and the
 * action finishes at once. The range is saved as text and parsed back.
 */
using UnityEngine;
using System.Collections.Generic;
using FastSerialization;
using Refugees.EditorAttributes;
using Refugees.Common.Types;
using Refugees.Game;
using Refugees.Common;

public class StoreRandomLocation : HighwayAction
{
    [EditInEditor]
    public string key { get; set; }

    [EditInEditor]
    public Range distance { get; set; }

    public override void Invoke()
    {
        base.Invoke();

        // The world location is cast to IntVector2 so it can be used as tile coordinates.
        var playerLoc = (IntVector2)RefugeesGame.GetPlayerGroup().woldLocation;

        var locations = playerLoc.FindAtDistanceInDirection(distance, RefugeesGame.GetWorld().map.tiles);
        IntVector2 loc = locations.GetRandom();

        ValuesStorage.Main.SetIntVector2(key, loc);

        Done();
    }

    public override void OnSerialize(SMAP map)
    {
        base.OnSerialize(map);

        map.Strings["key"] = key;
        map.Strings["distance"] = distance.ToString();
    }

    public override void OnDeserialize(SMAP map)
    {
        base.OnDeserialize(map);

        key = map.Strings["key"];
        distance = Range.Parse(map.Strings["distance"]);
    }
}
