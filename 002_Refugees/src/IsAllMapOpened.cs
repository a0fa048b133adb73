/*
 * Condition that holds only in world targetWorld and only when each map tile, apart from null and
 * UNWALKBALE ones, has its location in the fog-of-war masked set; a missing fog, map or fog info
 * makes it false.
 */
using FastSerialization;
using Refugees.EditorAttributes;
using Refugees.Game;

public class IsAllMapOpened : Refugees.Conditions.Condition {

    [EditInEditor]
    public int targetWorld {
        get;
        set;
    }

    public override bool IsTrue() {
        if(targetWorld != RefugeesGame.GetWorldIndex()) {
            return false;
        }
        var fow = FogOfWar.GetInstance();
        var map = Map.GetInstance();
        if(fow == null || map == null) {
            return false;
        }
        var info = fow.info;
        if(info == null) {
            return false;
        }
        // Returns at the first counted tile that is still unmasked, so a false result never needs
        // the full pass over allTiles.
        foreach(var tile in map.allTiles) {
            if(tile == null || tile.type == TILE_TYPE.UNWALKBALE) {
                continue;
            }
            if(!info.maskedLocations.Contains(tile.location)) {
                return false;
            }
        }
        return true;
    }

    public override void OnSerialize(SMAP map) {
        base.OnSerialize(map);
        map.Ints["targetWorld"] = targetWorld;
    }

    public override void OnDeserialize(SMAP map) {
        base.OnDeserialize(map);
        targetWorld = map.Ints["targetWorld"];
    }
}
