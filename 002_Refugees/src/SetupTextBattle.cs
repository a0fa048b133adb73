/*
 * Runs a text battle as a highway action: Invoke resolves the two sides, builds a battle
 * environment from a bundled data file, randomly spreads attack, agility and defense points over
 * its usable spots, and hands a ScenarioRunner to the battle UI. When the UI calls Finish, the
 * action either reports the player's death or builds a BattleResult with loot and experience,
 * shows the result window and ends once that window hides. Both groups are resolved lazily and
 * cached, so the first successful read of groupA or groupB fixes that side for the rest of the
 * battle.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

using Refugees.Common;
using Refugees.Common.Events;
using Refugees.Common.Types;
using Refugees.Util;
using Refugees.Game;
using Refugees.Game.Entities;
using Refugees.Game.UI;
using Refugees.Game.TextBattle;
using Refugees.EditorAttributes;

using FastSerialization;

public class SetupTextBattle : HighwayAction
{
    /// <summary>
    /// Cached side A; it stays null until the getter finds a group, or it is replaced through the
    /// setter.
    /// </summary>
    PawnsGroup _groupA;
    [EditInEditor]
    public SStringProperty groupID { get; set; }
    public PawnsGroup groupA
    {
        get
        {
            // A named group is looked up by groupID, otherwise the player's group is used; a null
            // lookup result is not cached, so the next read tries again.
            if (_groupA == null)
            {
                if (groupID != null && !string.IsNullOrEmpty(groupID))
                {
                    _groupA = EntityManager.GetInstance<PawnsGroup>(groupID);
                }
                else
                {
                    _groupA = RefugeesGame.GetPlayerGroup();
                }
            }
            return _groupA;
        }
        set { _groupA = value; }
    }

    //the group B does not need to be set.
    //If not set it will generate a random group
    PawnsGroup _groupB;

    [EditInEditor]
    public SStringProperty otherGroupID { get; set; }

    [EditInEditor]
    public Tag targetGroupType { get; set; }
    [EditInEditor]
    public int difficultyOffset { get; set; }

    /// <summary>
    /// Size of a generated side B; null or 0 means a random size.
    /// </summary>
    [EditInEditor] public SIntProperty groupBAmount { get; set; }

    public PawnsGroup groupB
    {
        get
        {
            if (_groupB == null)
            {
                // An empty otherGroupID selects generation of a new group; a non-empty one looks
                // up an existing group instead.
                string id = otherGroupID.Value;
                if (string.IsNullOrEmpty(id))
                {
                    // With no tag set, one of CONSTANTS.GROUP_TYPES is picked at random.
                    Tag __targetGroupType = ((object)targetGroupType == null) ? CONSTANTS.GROUP_TYPES.GetRandom() : targetGroupType;
                    // Side B's difficulty follows side A's, shifted by difficultyOffset; e.g. a
                    // computed 10 with an offset of -3 gives 7. The sum is cast to ushort below,
                    // so a total below 0 or above 65535 wraps around.
                    int difficulty = DifficultyManager.CalculateDifficulty(groupA);
                    difficulty += difficultyOffset;
                    // UnityEngine.Random.Range with int arguments excludes the upper bound, so a
                    // random size is 1, 2, 3 or 4.
                    _groupB = PawnGroupGenerator.GeneratePawnGroup(
                            groupA,
                        new PawnGroupGenerator.PawnsGroupGeneratorSettings() { difficulty = (ushort)difficulty, amount = (groupBAmount != null && groupBAmount.Value != 0) ? groupBAmount.Value : UnityEngine.Random.Range(1, 5), groupType = __targetGroupType },
                        IntVector2.zero
                    );
                }
                else
                {
                    _groupB = EntityManager.GetInstance<PawnsGroup>(id);
                }
            }

            return _groupB;
        }
        set { _groupB = value; }
    }

    [EditInEditor]
    public bool newWindow { get; set; }

    [EditInEditor]
    public BattleScenario battleScenario { get; set; }

    [AssetPath(typeof(TextAsset), false)]
    public string targetEnviormentPath { get; set; }

    /// <summary>
    /// Reused if already set; otherwise Invoke instantiates it from the UIBattle prefab, and Finish
    /// destroys it.
    /// </summary>
    public UIBattleMap battleUI;

    private static readonly string[] defaultEnviormentsPath = new string[]
    {
        "Data/BattleEnviorment/city",
        "Data/BattleEnviorment/valley"
    };

    /// <summary>
    /// Created on each Invoke and given to the battle UI in Setup.
    /// </summary>
    ScenarioRunner runner;
    public override void Invoke()
    {
        base.Invoke();

        // Reading the properties here triggers the lazy lookup or generation of both sides.
        battleScenario.groupA = groupA;
        battleScenario.groupB = groupB;

        //no enemies => no fight
        if (battleScenario.groupB == null)
        {
            // Goes through this class's Done, so a UI refresh is sent before the base action
            // finishes.
            this.Done();
            return;
        }

        //window
        if (battleUI == null)
        {
            // Parented with worldPositionStays false, so the window keeps its prefab layout on the
            // shared canvas.
            GameObject go = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/UI/UIBattle")) as GameObject;
            battleUI = go.GetComponent<UIBattleMap>();
            Canvas canvas = CanvasExtension.GetCanvas();
            battleUI.transform.SetParent(canvas.transform, false);
        }

        RDEBUG.ASSERT(defaultEnviormentsPath == null || defaultEnviormentsPath.Length == 0, 
                "Coundn't load default battle envioerment file because they are not set!");
        // Invoke loads only the first entry of the default list.
        TextAsset asset = Resources.Load<TextAsset>(defaultEnviormentsPath[0]);
        RDEBUG.ASSERT(asset == null, "Coundn't load default battle envioerment file '{0}'", defaultEnviormentsPath[0]);

        {
            // The asset text is written into a memory stream and the position reset to 0 so the
            // serializer reads from the start; without Flush the writer's buffer could leave the
            // stream empty.
            MemoryStream stream = new MemoryStream();
            StreamWriter swrt = new StreamWriter(stream);
            swrt.Write(asset.text);
            swrt.Flush();
            stream.Position = 0;

            SMAP data = new SMAP();
            FS_Serializer serializer = new FastSerialization.SM.SM_Serializer(data, stream);
            serializer.Read();
            serializer.Close();

            swrt.Close();
            stream.Close();

            // A fresh environment is built on every Invoke, so spot values from an earlier battle
            // do not carry over.
            battleScenario.enviorment = new BattleEnviorment();
            battleScenario.enviorment.OnDeserialize(data);
        }

        // Spot abilities are zeroed so the random allocation below starts from nothing, whatever
        // the data file held.
        for (int i = 0; i < battleScenario.enviorment.spots.Length; i++)
        {
            BattleSpot spot = battleScenario.enviorment.spots[i];
            spot.attack = 0;
            spot.agility = 0;
            spot.defense = 0;
        }

        int availableSpots = 0;
        for (int i = 0; i < battleScenario.enviorment.spots.Length; i++)
        {
            if (battleScenario.enviorment.spots[i].available)
            {
                availableSpots += 1;
            }
        }

        // Each ability gets a budget of two thirds of the per-spot maximum (integer division) for
        // every usable spot; e.g. if the maximum were 9 and 3 spots were usable, each budget would
        // be (9 - 3) * 3 = 18. With no usable spots all budgets are 0 and the loop below is
        // skipped.
        int attack = (CONSTANTS.BATTLE_SPOT_MAX_ABILITY - CONSTANTS.BATTLE_SPOT_MAX_ABILITY / 3) * availableSpots;
        int agility = (CONSTANTS.BATTLE_SPOT_MAX_ABILITY - CONSTANTS.BATTLE_SPOT_MAX_ABILITY / 3) * availableSpots;
        int defense = (CONSTANTS.BATTLE_SPOT_MAX_ABILITY - CONSTANTS.BATTLE_SPOT_MAX_ABILITY / 3) * availableSpots;
        // Passes over the usable spots repeat until all three budgets are spent; each draw is
        // capped at the smaller of the remaining budget and the per-spot maximum, so later passes
        // hand out smaller remainders and one spot can gain points over several passes.
        while (attack > 0 || agility > 0 || defense > 0)
        {
            for (int i = 0; i < battleScenario.enviorment.spots.Length; i++)
            {
                BattleSpot spot = battleScenario.enviorment.spots[i];
                if (spot.available == false)
                    continue;

                int tryA = Refugees.Common.Random.Range(0, attack < CONSTANTS.BATTLE_SPOT_MAX_ABILITY ? attack + 1 : CONSTANTS.BATTLE_SPOT_MAX_ABILITY + 1);
                int tryAg = Refugees.Common.Random.Range(0, agility < CONSTANTS.BATTLE_SPOT_MAX_ABILITY ? agility + 1 : CONSTANTS.BATTLE_SPOT_MAX_ABILITY + 1);
                int tryD = Refugees.Common.Random.Range(0, defense < CONSTANTS.BATTLE_SPOT_MAX_ABILITY ? defense + 1 : CONSTANTS.BATTLE_SPOT_MAX_ABILITY + 1);

                attack -= tryA;
                agility -= tryAg;
                defense -= tryD;

                spot.attack += tryA;
                spot.agility += tryAg;
                spot.defense += tryD;
            }
        }

        runner = new ScenarioRunner();
        runner.scenario = battleScenario;

        // Finish is the callback the battle UI uses to end the battle.
        battleUI.Setup(runner, Finish);
    }

    /// <summary>
    /// Tears down the battle window, then branches on whether side A survived.
    /// </summary>
    public void Finish()
    {
        GameObject.Destroy(battleUI.gameObject);

        // A dead side A ends the action through base.Done directly, so no result window,
        // experience or UI refresh follows.
        if (!groupA.IsAlive())
        {
            MessageSystem.Notify(EVENT_GROUPS.GAME_MODE_EVENT_GROUP, EventID.New("player_died"));

            base.Done();
            return;
        }

        BattleResult res = new BattleResult();
        res.groupA = groupA;
        res.groupB = groupB;



        // Loot is gathered only when side B is wiped out: its whole inventory plus every weapon
        // other than bare hands, which is taken off the pawn by setting its weapon to null.
        if (!groupB.IsAlive())
        {
            List<Item> __items = new List<Item>(groupB.inventory.TakeAllItems());

            foreach (Pawn i in res.groupB.pawns)
            {
                if (i.GetWeaponHelper().item.dataID != DefaultWeapons.Hands.dataID)
                {
                    __items.Add(i.GetWeaponHelper().item);
                    i.weapon = null;
                }
            }

            res.items = __items.ToArray();
        }

        // Experience is paid for every pawn in side B, alive or not, at 20 each; e.g. 3 pawns give
        // 60 XP.
        int xp = res.groupB.GetPawns().Length * GetPawnXP();
        groupA.AddXP(xp);

        GameObject _go = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/UI/UIBattleResult")) as GameObject;
        UIBattleResult br_win = _go.GetComponent<UIBattleResult>();
        Canvas canvas = CanvasExtension.GetCanvas();
        br_win.transform.SetParent(canvas.transform, false);
        br_win.battleResult = res;
        // The action finishes through Done only when the result window is hidden.
        br_win.BindOnHide(Done);
        br_win.Show();

        MessageSystem.Notify(EVENT_GROUPS.BATTLE_EVENT_GROUP, EVENTS.EXIT_BATTLE);
        MessageSystem.Notify(EVENT_GROUPS.UI_EVENT_GROUP, EVENTS.UI_REFRESH);
        MessageSystem.Notify(EVENT_GROUPS.WORLD_EVENT_GROUP, EVENTS.MAP_UPDATE);
    }

    /// <summary>
    /// Asks the UI to refresh, then ends the action.
    /// </summary>
    void Done()
    {
        MessageSystem.Notify(EVENT_GROUPS.UI_EVENT_GROUP, EVENTS.UI_REFRESH);
        base.Done();
    }

    int GetPawnXP()
    {
        return 20;
    }

    public override void OnSerialize(SMAP map)
    {
        // Only the editor-set configuration is stored; the cached groups, battle window and runner
        // are not, so after loading the groups are resolved again on first read.
        base.OnSerialize(map);
        map["groupID"] = groupID;
        map["otherGroupID"] = otherGroupID;
        map["targetGroupType"] = targetGroupType;
        map.Ints["difficultyOffset"] = difficultyOffset;
        map["groupBAmount"] = groupBAmount;
        map.Bools["newWindow"] = newWindow;
        map["battleScenario"] = battleScenario;
    }

    public override void OnDeserialize(SMAP map)
    {
        base.OnDeserialize(map);
        // Keys match those written in OnSerialize, and each cast expects the type stored under
        // that key.
        groupID = (SStringProperty)map["groupID"];
        otherGroupID = (SStringProperty)map["otherGroupID"];
        targetGroupType = (Tag)map["targetGroupType"];
        difficultyOffset = map.Ints["difficultyOffset"];
        groupBAmount = (SIntProperty)map["groupBAmount"];
        newWindow = map.Bools["newWindow"];
        battleScenario = (BattleScenario)map["battleScenario"];
    }

}
