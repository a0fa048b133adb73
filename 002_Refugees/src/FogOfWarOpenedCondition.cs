/*
 * Condition that holds once the masked share of the fog-of-war grid reaches targetPercent, and
 * only while the current world index equals targetWorld; both settings are saved as ints.
 */
using FastSerialization;
using Refugees.EditorAttributes;
using Refugees.Game;

public class FogOfWarOpenedCondition : Refugees.Conditions.Condition {

    [EditInEditor]
    public int targetWorld {
        get;
        set;
    }

    [EditInEditor]
    public int targetPercent {
        get;
        set;
    }

    public override bool IsTrue() {
        if(targetWorld != RefugeesGame.GetWorldIndex()) {
            return false;
        }
        int mapedCount, allCount;
        var fow = FogOfWar.GetInstance();
        if(fow == null) {
            return false;
        }
        var fowInfo = RefugeesGame.GetCurrentSession().m_world.map.fogOfWar;
        allCount = fow.width * fow.length;
        mapedCount = fowInfo.maskedLocations.Count;
        // The division truncates before the multiply: a 50 by 40 grid gives 2000 / 100 = 20, times
        // 30 percent = 600 masked locations needed, and a grid under 100 cells gives a target of
        // 0.
        int targetCount = (allCount / 100) * targetPercent;
        return mapedCount >= targetCount;
    }

    public override void OnSerialize(SMAP map) {
        base.OnSerialize(map);
        map.Ints["targetWorld"] = targetWorld;
        map.Ints["targetPercent"] = targetPercent;
    }

    public override void OnDeserialize(SMAP map) {
        base.OnDeserialize(map);
        targetWorld = map.Ints["targetWorld"];
        targetPercent = map.Ints["targetPercent"];
    }
}
