/*
 * Runs a turn-based text battle between a player group (group 0) and an AI group (group 1) on a
 * set of spots from a serialized environment. ScenarioRunner.Prepare builds one
 * BattlepawnController per pawn and gives each a behaviour. Begin sorts the player side and fixes
 * each controller's combined stats. Each Run then picks one player controller and one random live
 * AI controller, and the higher random roll takes a turn. The winner's behaviour decides to attack
 * or wait. Attack and damage pass one DamageInfo by ref through the pawn and then the behaviour,
 * so either can change hit values. Every step adds a BattleEventInfo to the runner, and the caller
 * reads these with GetLastEvents after each Run.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using FastSerialization;

using Refugees.Game.Entities;
using Refugees.EditorAttributes;
using Refugees.Common.Types;
using UnityEngine;

namespace Refugees.Game.TextBattle {
    public class BattleEnviorment : IFSSerializable, Common.Abstract.DataPrototype {
        public BattleEnviorment() { }

        [EditInEditor]
        public LText name { get; set; }

        public string dataID { get; set; }

        [EditInEditor]
        public BattleSpot[] spots { get; set; }

        [EditInEditor]
        public SSPrite background { get; set; }

        public void OnSerialize(SMAP map) {
            map.name = FS_Utility.GetFastSerializationTypeName(GetType());
            map.Strings["dataID"] = this.dataID;
            map.Objects["name"] = FS_Utility.ToMap(name);
            map.Objects["background"] = FS_Utility.ToMap(background);
            // Spots are wrapped in a serialization list. OnDeserialize casts that list back to a
            // BattleSpot array.
            map.Objects["spots"] = FS_Utility.ToMap(FS_Utility.ToFS_SerializationList(spots));
        }

        public void OnDeserialize(SMAP map) {
            this.dataID = map.Strings["dataID"];
            name = FS_Utility.GetObjAs<LText>(map, "name");
            background = FS_Utility.GetObjAs<SSPrite>(map, "background");
            spots = (BattleSpot[])(FS_SerializationList<BattleSpot>)map["spots"];
        }
    }

    /// <summary>
    /// A single battle log entry. typeID holds one of the BattlepawnController *_ID values, and
    /// args holds named payloads such as "damage", "from", "to" or "pawn".
    /// </summary>
    public class BattleEventInfo {
        public int typeID;
        public int priority;

        public object token;

        public List<string> tags = new List<string>();
        public List<object> values = new List<object>();
        
        Dictionary<string, object> args = new Dictionary<string, object>();

        public BattleEventInfo() {
            
        }

        /// <summary>
        /// Uses Dictionary.Add, so adding a key twice throws ArgumentException. Callers add each
        /// key once per event.
        /// </summary>
        public void AddArg(string key, object value) {
            args.Add(key, value);
        }

        /// <summary>
        /// Throws KeyNotFoundException for a missing key and InvalidCastException for a wrong T.
        /// Use ContainsArg to check first.
        /// </summary>
        public T GetArg<T>(string key) {
            return (T)args[key];
        }

        public bool ContainsArg(string key) {
            return args.ContainsKey(key);
        }
    }

    /// <summary>
    /// Battle setup data. Only the tactics, the two start states, the environment and canLeave are
    /// serialized; groupA and groupB must be assigned in code.
    /// </summary>
    public class BattleScenario : IFSSerializable {
        public BattleScenario() {

        }

        public PawnsGroup groupA { get; set; }
        public PawnsGroup groupB { get; set; }

        [EditInEditor]
        public BattleEnviorment enviorment { get; set; }

        [EditInEditor, EnumFlag]
        public BATTLEPAWN_TACTIC tactics { get; set; }

        [EditInEditor]
        public BATTLEPAWN_STATE pawnsAState { get; set; }

        [EditInEditor]
        public BATTLEPAWN_STATE pawnsBState { get; set; }

        /// <summary>
        /// Each read calls PtrsToList on groupA.pawns, so indexing it in a loop, as Prepare does,
        /// calls it once per element.
        /// </summary>
        public List<Pawn> pawnsA {
            get {
                return groupA.pawns.PtrsToList<Pawn>();
            }
        }

        public List<Pawn> pawnsB {
            get {
                return groupB.pawns.PtrsToList<Pawn>();
            }
        }

        [EditInEditor]
        public bool canLeave { get; set; }

        public void OnSerialize(SMAP map) {
            map.name = FS_Utility.GetFastSerializationTypeName(GetType());
            map.Ints["tactics"] = (int)tactics;
            map.Ints["pawnsAState"] = (int)pawnsAState;
            map.Ints["pawnsBState"] = (int)pawnsBState;
            map["enviorment"] = enviorment;
            map.Bools["canLeave"] = canLeave;
        }

        public void OnDeserialize(SMAP map) {
            tactics = (BATTLEPAWN_TACTIC)map.Ints["tactics"];
            pawnsAState = (BATTLEPAWN_STATE)map.Ints["pawnsAState"];
            pawnsBState = (BATTLEPAWN_STATE)map.Ints["pawnsBState"];
            enviorment = (BattleEnviorment)map["enviorment"];
            canLeave = map.Bools["canLeave"];
        }
    }

    /// <summary>
    /// Strategy object plugged into a controller. OnTurn must end in an action that ends the turn,
    /// and the ref hooks may rewrite the hit in flight.
    /// </summary>
    public abstract class BattlepawnBehavior {
        public BattlepawnController controller;

        public abstract void OnTurn();
        public abstract void OnAttack(ref DamageInfo attack);
        public abstract void OnTakeDamage(ref DamageInfo damage);

        public virtual void OnBegin() { }
        public virtual void OnGetAttackCombination(ref int value) { }
        public virtual void OnGetAgilityCombination(ref int value) { }
        public virtual void OnGetDefenseCombination(ref int value) { }

        protected BattlepawnBehavior() {
        }
    }

    public class BattlepawnController {
        /// <summary>
        /// Event type IDs written to BattleEventInfo.typeID.
        /// </summary>
        public static readonly int ATTACK_ID = 1;
        public static readonly int MOVE_ID = 2;
        public static readonly int HIDE_ID = 3;
        public static readonly int DAMAGE_ID = 4;
        public static readonly int DEATH_ID = 5;

        public ScenarioRunner runner;

        public BATTLEPAWN_TACTIC tactic = BATTLEPAWN_TACTIC.BRUTEFORCE;
        public int group;
        public int id;

        public Pawn pawn;
        public BattleSpot spot;
        public BattlepawnController targetEnemy;
        public BATTLEPAWN_STATE state;

        public BattlepawnBehavior behaviour;

        public bool turn;
        public bool beenHit;

        public int attack;
        public int agility;
        public int defense;

        public BattlepawnController() {
        }

        /// <summary>
        /// OnBegin runs before the stats are computed. The spot and pawn must be set first, or all
        /// three combined stats come out 0.
        /// </summary>
        public virtual void Begin() {

            behaviour.OnBegin();

            attack =  CalculateAttackCombination();
			agility = CalculateAgilityCombination();
			defense = CalculateDefenseCombination();
        }

        /// <summary>
        /// The turn flag is set before the behaviour acts, and Attack or Wait clears it through
        /// EndTurn.
        /// </summary>
        public virtual void Turn() {
            turn = true;
            behaviour.OnTurn();
            pawn.OnBattleTurn();
        }

        public void Attack() {
            DamageInfo info = new DamageInfo();
            info.from = this;
            info.to = targetEnemy;

            // The weapon produces the base hit, and the pawn and then the behaviour may adjust it.
            // The AI behaviour can turn the event into a HIDE_ID miss.
            info.hit = pawn.GetWeaponHelper().CalculateDamage();
 
            BattleEventInfo einfo = new BattleEventInfo();
            einfo.typeID = ATTACK_ID;
            info.einfo = einfo;

            pawn.OnAttack(ref info);
            behaviour.OnAttack(ref info);

            //attack event
            info.einfo.AddArg("damage", info);
            runner.AddEvent(info.einfo);

            targetEnemy.TakeDamage(info);

            EndTurn();
        }

        /// <summary>
        /// Runs the pawn hook before the behaviour hook. Both behaviours set state to BATTLE even
        /// for a zero hit, which ends any stealth ambush bonus against this pawn.
        /// </summary>
        public void TakeDamage(DamageInfo info) {
            if (!beenHit)
                beenHit = true;

            pawn.OnTakeDamage(ref info);
            behaviour.OnTakeDamage(ref info);

            //add damage take event
            BattleEventInfo dmgEv = new BattleEventInfo();
            dmgEv.typeID = DAMAGE_ID;
            dmgEv.AddArg("damage", info);
            runner.AddEvent(dmgEv);

            // Health drops only when the base damage is non-zero, so crit damage on its own is
            // ignored. Example: health 50, damage 12 and crit 5 leave 33.
            if (info.hit.damage != 0) {
                var dmg = info.hit.damage + info.hit.critDamage;
                int health = (int)(pawn.health - dmg);
                pawn.health.value = health;
                // Reaching zero or less calls Die. Health is not clamped, so it may go negative.
                if ((int)pawn.health <= 0) {
                    Die();
                }
            }
        }

        public void Wait() {
            EndTurn();
        }

        /// <summary>
        /// Die does not change health. IsValid still reports the pawn as dead because health is at
        /// or below zero.
        /// </summary>
        public void Die() {
            BattleEventInfo ev = new BattleEventInfo();
            ev.typeID = DEATH_ID;
            ev.AddArg("pawn", this);
            runner.AddEvent(ev);
            if (spot != null)
                spot.Free(this);
        }

        public bool IsValid() {
            return pawn != null && ((int)pawn.health) > 0;
        }

        public virtual void EndTurn() {
            if (turn)
                turn = false;
        }

        //attack is brutal - pawn.attack + spot.attack
        public int CalculateAttackCombination() {
            // A spot's bonus applies only when the tactic matches: BRUTEFORCE adds to attack,
            // STEALTH to agility and COWARDICE to defense. Example: pawn attack 7 on a spot with
            // attack 3 gives 10 under BRUTEFORCE and 7 otherwise.
            if (spot == null || pawn == null)
                return 0;
            var attack = pawn.GetAttack();
			var val = (tactic == BATTLEPAWN_TACTIC.BRUTEFORCE) ? spot.attack + attack : attack;
            return val;
        }

        public int CalculateAgilityCombination() {
            if (spot == null || pawn == null)
                return 0;
            var agility = pawn.GetAgility();
			var val = (tactic == BATTLEPAWN_TACTIC.STEALTH) ? spot.agility + agility : agility;
            return val;
        }

        public int CalculateDefenseCombination() {
            if (spot == null || pawn == null)
                return 0;
            var defense = pawn.GetDefense();
			var val = (tactic == BATTLEPAWN_TACTIC.COWARDICE) ? spot.defense + defense : defense;
            return val;
        }

        /// <summary>
        /// Rolls between the pawn's base stat for its tactic and the combined stat from Begin, e.g.
        /// between 7 and 10. COWARDICE halves the roll, and any other tactic gives 0. Run compares
        /// these rolls to decide who acts.
        /// </summary>
        public int RandomCombination() {
            int combination = 0;
            if (tactic == BATTLEPAWN_TACTIC.BRUTEFORCE)
                combination = Common.Random.Range(pawn.GetAttack(), attack);

            else if (tactic == BATTLEPAWN_TACTIC.STEALTH)
                combination = Common.Random.Range(pawn.GetAgility(), agility);

            else if (tactic == BATTLEPAWN_TACTIC.COWARDICE)
                combination = Common.Random.Range(pawn.GetDefense(), defense) / 2;
            return combination;
        }

        /// <summary>
        /// Rolls the other pawn's defense between its base and combined value, then halves it. That
        /// value times 5 is the chance weight against ten times the combined maximum. A hit on
        /// RandomChance means the target stays hidden, so the result is negated. Example: a roll of
        /// 8 gives 4, which gives a weight of 20.
        /// </summary>
        public bool CanSee(BattlepawnController other) {
            var max = CONSTANTS.PAWN_MAX_ABILITY + CONSTANTS.BATTLE_SPOT_MAX_ABILITY;
            var defense = Common.Random.Range((int)other.pawn.defense, other.defense) / 2;
            return !Common.Random.RandomChance(defense * 10 / 2, max * 10);
        }
    }

    public class AIBattlePawnBehaviour : BattlepawnBehavior {
        public AIBattlePawnBehaviour() { }

        public override void OnAttack(ref DamageInfo attack) {
            // Only non-BRUTEFORCE targets can hide. A miss zeroes both damage values and relabels
            // the attack event as HIDE_ID with "from" and "to" args.
            if (attack.to.tactic != BATTLEPAWN_TACTIC.BRUTEFORCE &&  !controller.CanSee(attack.to)) {
                attack.hit.damage = 0; //miss
                attack.hit.critDamage = 0;
                attack.einfo.AddArg("from", attack.from);
                attack.einfo.AddArg("to", attack.to);
                attack.einfo.typeID = BattlepawnController.HIDE_ID;
            }
            else {
                var startDifficulty = DifficultyManager.CalculateDifficulty(RefugeesGame.GetPlayerGroup());
                // Scales damage by player-group difficulty. Mathf.InverseLerp clamps to 0–1, so
                // difficulty 20 gives 50/125 = 0.4 and 10 damage becomes 4. At difficulty 95 and
                // above the damage is unscaled.
                attack.hit.damage = (int)(attack.hit.damage * Mathf.InverseLerp(0f, 125f, startDifficulty + 30f));
            }
        }

        public override void OnBegin() {
            base.OnBegin();
        }

        public override void OnTurn() {
            controller.Attack();
        }

        public override void OnTakeDamage(ref DamageInfo damage) {
            controller.state = BATTLEPAWN_STATE.BATTLE;
        }
    }

    public sealed class PlayerPawnBehaviour : BattlepawnBehavior {
        public PlayerPawnBehaviour() { }

        public override void OnAttack(ref DamageInfo attack) {
            var tactic = controller.tactic;
            var pawn = controller.pawn;

            // Scales weapon damage by the combined attack over the highest possible ability sum.
            // Because the result is clamped to 0–1, a controller with attack 0 deals 0 here.
            var damage = (int)(attack.hit.damage * Mathf.InverseLerp(0f, CONSTANTS.PAWN_MAX_ABILITY + CONSTANTS.BATTLE_SPOT_MAX_ABILITY, controller.attack));
            attack.hit.damage = damage;

            // Stealth ambush: a stealth pawn that has not been hit, striking a target not yet in
            // BATTLE state, deals the weapon's maximum damage plus its critical damage.
            if (tactic == BATTLEPAWN_TACTIC.STEALTH && !controller.beenHit && attack.to.state != BATTLEPAWN_STATE.BATTLE) {
                attack.hit.damage = pawn.GetWeaponHelper().maxDamage;
                attack.hit.critDamage = pawn.GetWeaponHelper().criticalDamage;
            }
        }

        /// <summary>
        /// BRUTEFORCE and STEALTH always attack. A COWARDICE pawn that has been hit waits. Every
        /// other case, including an unhit COWARDICE pawn, logs a HIDE_ID event with the enemy as
        /// "from" and waits.
        /// </summary>
        public override void OnTurn() {
            if (controller.tactic == BATTLEPAWN_TACTIC.BRUTEFORCE) {
                controller.Attack();
            }
            else if (controller.tactic == BATTLEPAWN_TACTIC.STEALTH) {
                controller.Attack();
            }
            else if (controller.tactic == BATTLEPAWN_TACTIC.COWARDICE && controller.beenHit) {
                controller.Wait();
            }
            else {

                BattleEventInfo hidingEvent = new BattleEventInfo();
                hidingEvent.AddArg("from", controller.targetEnemy);
                hidingEvent.AddArg("to", controller);
                hidingEvent.typeID = BattlepawnController.HIDE_ID;

                controller.runner.AddEvent(hidingEvent);

                controller.Wait();
            }
        }

        public override void OnTakeDamage(ref DamageInfo damage) {
            controller.state = BATTLEPAWN_STATE.BATTLE;
            if (damage.hit.damage > 0) {
                var def = controller.defense;
                // UnityEngine.Random.Range(0, 2) returns 0 or 1, and the maximum sum is the lerp
                // start, so higher defense gives a smaller factor. Example: with a sum of 20 and
                // defense 10, the value is 5 and the factor is (5-20)/(0-20) = 0.75.
                var lerp = Mathf.InverseLerp(CONSTANTS.PAWN_MAX_ABILITY + CONSTANTS.BATTLE_SPOT_MAX_ABILITY, UnityEngine.Random.Range(0, 2), def / 2f);
                var val = (int)(damage.hit.damage * lerp);
                // Stealth then doubles the damage taken and cowardice halves it.
                if (controller.tactic == BATTLEPAWN_TACTIC.STEALTH)
                    val = val * 2;
                else if (controller.tactic == BATTLEPAWN_TACTIC.COWARDICE)
                    val = val / 2;
                damage.hit.damage = val;
            }
        }
    }

    public class ScenarioRunner {
        public BattleScenario scenario;
        /// <summary>
        /// Fixed pools: at most 10 spots and 5 controllers per side. Larger counts throw
        /// IndexOutOfRangeException in Prepare. The *_length fields give how many slots are in use.
        /// </summary>
        public BattleSpot[] spots = new BattleSpot[10];
        public BattlepawnController[] controllers_a = new BattlepawnController[5];
        public BattlepawnController[] controllers_b = new BattlepawnController[5];
        public int controllers_a_length;
        public int controllers_b_length;
        public int current_a_controller_ind;
        private List<BattleEventInfo> last_events = new List<BattleEventInfo>();

        /// <summary>
        /// Orders null entries last and higher tactic values first, so after sorting the used slots
        /// still sit at the front. Array.Sort is not stable, so equal tactics may swap places.
        /// </summary>
        private class battle_pawn_controller_cmp : System.Collections.Generic.IComparer<BattlepawnController> {
            public int Compare(BattlepawnController x, BattlepawnController y) {
                if (x == null && y != null)
                    return 1;
                if (x != null && y == null)
                    return -1;
                if ((x == null && y == null) || x == y)
                    return 0;
                var xtactic = x.tactic;
                var ytactic = y.tactic;
                if (xtactic == ytactic)
                    return 0;
                return xtactic < ytactic ? 1 : -1;
            }
        }
        public ScenarioRunner() {
        }
        /// <summary>
        /// Must run after scenario is set and before Begin. Player controllers get
        /// PlayerPawnBehaviour and no spot. AI controllers get AIBattlePawnBehaviour and a random
        /// spot filled without checking its capacity.
        /// </summary>
        public void Prepare() {
            //copy spots into pool
            for (int i = 0; i < scenario.enviorment.spots.Length; i++)
                spots[i] = scenario.enviorment.spots[i];
            controllers_a_length = scenario.pawnsA.Count;
            controllers_b_length = scenario.pawnsB.Count;

            //instantiate and init controllers 
            for (int i = 0; i < controllers_a_length; i++) {
                var controller = new BattlepawnController();
                controller.runner = this;
                controller.group = 0;
                controller.id = i;
                controller.pawn = scenario.pawnsA[i];

                controller.behaviour = new PlayerPawnBehaviour();
                controller.behaviour.controller = controller;

                controllers_a[i] = controller;
            }

            for (int i = 0; i < controllers_b_length; i++) {
                var controller = new BattlepawnController();
                controller.runner = this;
                controller.group = 1;
                controller.id = i;
                controller.pawn = scenario.pawnsB[i];

                controller.behaviour = new AIBattlePawnBehaviour();
                controller.behaviour.controller = controller;

                var randSpot = scenario.enviorment.spots[Common.Random.Range(0, scenario.enviorment.spots.Length)];

                randSpot.Fill(controller);

                controllers_b[i] = controller;
            }
        }

        public void Begin() {
            //sort
            Array.Sort(controllers_a, new battle_pawn_controller_cmp());
            //begin
            for (int i = 0; i < controllers_a_length; i++) {
                if (controllers_a[i] == null)
                    continue;
                controllers_a[i].Begin();
            }
            for (int i = 0; i < controllers_b_length; i++) {
                if (controllers_b[i] == null)
                    continue;
                controllers_b[i].Begin();
            }
        }

        /// <summary>
        /// Returns -1 when every player controller is dead, 1 when every AI controller is dead, and
        /// 0 otherwise. The player check comes first, so if both sides are dead the result is -1.
        /// </summary>
        public int IsDone() {
            int ac = 0, //count of A invalid controllers
                bc = 0; //count of B invalid controllers

            for (int i = 0; i < controllers_a_length; i++) {
                var controller = controllers_a[i];
                if (controller == null)
                    continue;
                if (!controller.IsValid())
                    ac++;
            }
            for (int i = 0; i < controllers_b_length; i++) {
                var controller = controllers_b[i];
                if (controller == null)
                    continue;
                if (!controller.IsValid())
                    bc++;
            }
            int result;
            if (ac == controllers_a_length) {
                result = -1;
            }
            else if (bc == controllers_b_length) {
                result = 1;
            }
            else {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Plays one exchange and returns IsDone's result. It needs at least one live AI
        /// controller, which a prior 0 result guarantees. The event list is cleared first, so
        /// GetLastEvents shows only this exchange.
        /// </summary>
        public int Run() {
            last_events.Clear();

            var a_controller = controllers_a[current_a_controller_ind];

            int ri;
            BattlepawnController b_controller;

            // Retries random indexes until it lands on a live AI controller.
            do {
                ri = Common.Random.Range(0, controllers_b_length);
                b_controller = controllers_b[ri];
            }
            while (controllers_b[ri] == null || !b_controller.IsValid());

            // The player acts only on a strictly higher roll, so ties go to the AI. The winner
            // targets the loser and takes its turn.
            if (a_controller.RandomCombination() > b_controller.RandomCombination()) {
                a_controller.targetEnemy = b_controller;
                a_controller.Turn();
            }
            else {
                b_controller.targetEnemy = a_controller;
                b_controller.Turn();
            }

            var done = IsDone();
            if (done != 0)
                return done;

            // Moves the player index round-robin to the next live controller, wrapping to 0. A 0
            // result from IsDone means at least one live controller exists, so the loop ends.
            do {
                if (++current_a_controller_ind >= controllers_a_length)
                    current_a_controller_ind = 0;
            }
            while (controllers_a[current_a_controller_ind] == null || !controllers_a[current_a_controller_ind].IsValid());

            return done;
        }

        /// <summary>
        /// Ticks weapon health once for every controller on both sides, dead ones included, and
        /// logs the health value first.
        /// </summary>
        public void End() {
            for (int i = 0; i < controllers_a_length; i++) {
                Refugees.Util.RDEBUG.LOG("player pawn {0} weapon {1} health ticked. health: {2}",
                    controllers_a[i].pawn.name,
                    controllers_a[i].pawn.GetWeaponHelper().item.name,
                    controllers_a[i].pawn.GetWeaponHelper().health);
                controllers_a[i].pawn.GetWeaponHelper().TickHealth();
            }

            for (int i = 0; i < controllers_b_length; i++) {
                Refugees.Util.RDEBUG.LOG("AI pawn {0} weapon {1} health ticked. health: {2}",
                    controllers_b[i].pawn.name,
                    controllers_b[i].pawn.GetWeaponHelper().item.name,
                    controllers_b[i].pawn.GetWeaponHelper().health);
                controllers_b[i].pawn.GetWeaponHelper().TickHealth();
            }
        }
         public void AddEvent(BattleEventInfo info) {
            last_events.Add(info);
        }

        /// <summary>
        /// Returns a copy, so later AddEvent or Clear calls do not change an array already handed
        /// out.
        /// </summary>
        public BattleEventInfo[] GetLastEvents() {
            return last_events.ToArray();
        }
    }
}
