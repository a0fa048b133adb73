/*
 * Tests the text battle in two ways. Full rand_battle runs are driven through the host's console
 * commands (drags, clicks, Skip) and checked against the game's statics. Direct rule checks run on
 * BattlepawnController objects that Fighter builds outside any scene. Full runs need a game
 * started by GameFixture on a fresh main menu, which the class attribute provides before every
 * test; rule checks need only Boot. Results are kept predictable by zeroing weapons with Harmless,
 * forcing config chances, and looping or asserting ranges where an outcome can vary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Refugees.Common.Abstract;
using Refugees.Common.Events;
using Refugees.Common.Types;
using Refugees.Config;
using Refugees.Game;
using Refugees.Game.Entities;
using Refugees.Game.TextBattle;
using Refugees.Game.UI;
using Refugees.Host;
using UnityEngine;
using Xunit;

namespace Refugees.Tests
{
    /// <summary>
    /// The text battle: rand_battle through the battle window to the result, leaving it, the player's group dying in it,
    /// and the rules of Refugees.Game.TextBattle
    /// (damage, crits and cover, the tactics, a full spot).
    /// </summary>
    [FromMainMenu]
    public class BattleTests
    {
        /// <summary>
        /// Builds one fighter outside any battle scene: a pawn from pawn_template with the three
        /// given stats (each an IntAttribute bounded 0 to 100), a controller with its own new
        /// ScenarioRunner, and a behaviour chosen by group, where 0 is the player's side and any
        /// other number is the AI's. When a spot is given it is filled before Begin. The tactic
        /// theory then finds the spot's bonus in the controller's stats, e.g. attack 3 plus spot
        /// attack 3 gives 6 for BRUTEFORCE.
        /// </summary>
        static BattlepawnController Fighter(int group, BATTLEPAWN_TACTIC tactic, BattleSpot spot, int attack = 3, int agility = 3, int defense = 3)
        {
            GameFixture.Boot();
            Pawn pawn = EntityManager.Instantiate<Pawn>("pawn_template");
            pawn.attack = new IntAttribute(0, 100, attack);
            pawn.agility = new IntAttribute(0, 100, agility);
            pawn.defense = new IntAttribute(0, 100, defense);
            var c = new BattlepawnController() { runner = new ScenarioRunner(), group = group, tactic = tactic, pawn = pawn };
            c.behaviour = group == 0 ? (BattlepawnBehavior)new PlayerPawnBehaviour() : new AIBattlePawnBehaviour();
            c.behaviour.controller = c;
            if (spot != null) spot.Fill(c);
            c.Begin();
            return c;
        }

        /// <summary>
        /// Wraps a raw WeaponHit of the given damage and crit between two fighters, with an empty
        /// BattleEventInfo; OnAttack later writes a typeID into it, as the cover test checks.
        /// </summary>
        static DamageInfo Hit(BattlepawnController from, BattlepawnController to, int damage, int crit)
        {
            return new DamageInfo() { from = from, to = to, hit = new WeaponHit(damage, crit), einfo = new BattleEventInfo() };
        }

        /// <summary>
        /// Records each event ID it is notified of, in order, so a test can search for one after
        /// the battle ends.
        /// </summary>
        class Heard : IListener
        {
            public readonly List<string> events = new List<string>();
            public void OnNotify(EventID ev) { events.Add(ev); }
        }

        /// <summary>A bat that deals nothing.</summary>
        static void Harmless(Pawn pawn)
        {
            // Each call instantiates a fresh bat, so zeroing its helper changes no other pawn's
            // weapon.
            pawn.weapon = EntityManager.Instantiate<Item>("bat");
            WeaponHelper weapon = pawn.GetWeaponHelper();
            // With min, max and critical damage all at 0, the pawn still takes part but its hits
            // are expected to change no health; the Leave test relies on this when both sides are
            // harmless.
            weapon.minDamage = weapon.maxDamage = weapon.criticalDamage = 0;
        }

        /// <summary>rand_battle with the player's harmless pawns dragged onto the spots by the host's input.</summary>
        static UIBattleMap BattleWithHarmlessPlayer(PawnsGroup player)
        {
            ValuesStorage.Main.SetBool("did_show_battle_tutorial", true);
            Program.Play("rand_battle");
            UIBattleMap map = UIBattleMap.Instance;
            for (int i = 0; i < player.pawns.Count; i++)
            {
                Harmless(player.GetPawns()[i]);
                // Pawn i is dragged onto spot i, so the player group must not hold more pawns than
                // the map has spots (five in the rand_battle test).
                Program.Play("@drag Pawn" + i + " " + map.battleSpots[i].spot.name);
            }
            return map;
        }

        [Fact]
        public void PlayersGroupDies_PlayerDiedFollows_NoResultNorExperience()
        {
            PawnsGroup player = GameFixture.StartGame();
            UIBattleMap map = BattleWithHarmlessPlayer(player);
            // Health 1 and attack 0: the enemy soon wins a turn (a skipped fight runs without a pause until one side is down).
            foreach (Pawn p in player.GetPawns()) { p.health.value = 1; p.attack = new IntAttribute(0, 100, 0); }
            // Arms every enemy with a machinegun against the player's one-health pawns.
            foreach (Pawn p in map.runner.scenario.groupB.GetPawns()) p.weapon = EntityManager.Instantiate<Item>("machinegun");
            // Experience is read before the fight because the test expects it unchanged after the
            // group dies.
            int xp = player.expirience;
            var heard = new Heard();
            // The message system is static, so the listener is unregistered right after the wait
            // to keep it from outliving the test.
            MessageSystem.RegisterListener(EVENT_GROUPS.GAME_MODE_EVENT_GROUP, heard);

            Program.Play("@click Fight");
            Program.Play("@click Skip");
            // Here the map closing marks the end. WaitUntil stops after 60 seconds without
            // failing, so a fight that never ends shows up in the asserts below.
            GameFixture.WaitUntil(() => UIBattleMap.Instance == null, 60f);
            MessageSystem.UnregisterListener(EVENT_GROUPS.GAME_MODE_EVENT_GROUP, heard);

            Assert.False(player.IsAlive());
            Assert.Contains("player_died", heard.events);
            // No battle result window may appear: a dead group leads to player_died instead.
            Assert.True(UnityEngine.Object.FindObjectOfType<UIBattleResult>() == null);
            Assert.Equal(xp, player.expirience);
        }

        [Fact]
        public void Leave_EachPawnPaysUnderHalfItsHealth_NoLoot()
        {
            PawnsGroup player = GameFixture.StartGame();
            UIBattleMap map = BattleWithHarmlessPlayer(player);
            // Both sides are made harmless, so any health the player's pawns lose can be tied to
            // the Leave click.
            Pawn[] enemies = map.runner.scenario.groupB.GetPawns();
            foreach (Pawn p in enemies) Harmless(p);
            int[] health = player.GetPawns().Select(p => (int)p.health).ToArray();
            int[] enemyHealth = enemies.Select(p => (int)p.health).ToArray();

            Program.Play("@click Fight");
            Program.Play("@click Leave");
            GameFixture.WaitUntil(() => UnityEngine.Object.FindObjectOfType<UIBattleResult>() != null, 30f);

            UIBattleResult result = UnityEngine.Object.FindObjectOfType<UIBattleResult>();
            Assert.NotNull(result);
            int[] after = player.GetPawns().Select(p => (int)p.health).ToArray();
            // Each pawn loses from 0 to just under half its health. For 40 health the loss must
            // lie in 0..19, since integer division rounds 40/2 to 20 and the bound is 20 - 1.
            for (int i = 0; i < health.Length; i++) Assert.InRange(health[i] - after[i], 0, health[i] / 2 - 1);
            // The total must drop, so a Leave that cost nothing fails even though each single pawn
            // may lose 0.
            Assert.True(after.Sum() < health.Sum());
            Assert.Equal(enemyHealth, enemies.Select(p => (int)p.health));
            // After leaving, items is null rather than an empty list.
            Assert.Null(result.battleResult.items);
        }

        [Fact]
        public void RandBattle_PawnsPlacedAndATacticPicked_FightEndsWithLootAndExperienceForTheWinner()
        {
            PawnsGroup player = GameFixture.StartGame();
            ValuesStorage.Main.SetBool("did_show_battle_tutorial", true);
            // Rifles on every player pawn and a bat on the first enemy set up the win that the
            // asserts below expect.
            foreach (Pawn p in player.GetPawns()) p.weapon = EntityManager.Instantiate<Item>("rifle");
            int xp = player.expirience;

            Program.Play("rand_battle");
            UIBattleMap map = UIBattleMap.Instance;
            Assert.NotNull(map);
            PawnsGroup enemies = map.runner.scenario.groupB;
            Pawn[] enemyPawns = enemies.GetPawns();
            enemyPawns[0].weapon = EntityManager.Instantiate<Item>("bat");
            // Five spots; the loop below puts each player pawn on the spot with its index and
            // checks the controller holds that exact spot object.
            Assert.Equal(5, map.battleSpots.Length);

            // Drag each pawn onto its own battle spot.
            for (int i = 0; i < player.pawns.Count; i++)
            {
                Program.Play("@drag Pawn" + i + " " + map.battleSpots[i].name);
                EngineHost.Wait(0.5f);
                Assert.Same(map.battleSpots[i].spot, map.runner.controllers_a[i].spot);
            }
            // CardA0 is the first player pawn's card; its Stealth button sets that controller's
            // tactic at once.
            Program.Play("@click CardA0/Stealth");
            Assert.Equal(BATTLEPAWN_TACTIC.STEALTH, map.runner.controllers_a[0].tactic);

            Program.Play("@click Fight");
            // Fight hides its own button immediately, before Skip is pressed.
            Assert.False(map.battleButton.gameObject.activeSelf);
            Program.Play("@click Skip");
            GameFixture.WaitUntil(() => UnityEngine.Object.FindObjectOfType<UIBattleResult>() != null, 30f);

            UIBattleResult result = UnityEngine.Object.FindObjectOfType<UIBattleResult>();
            Assert.NotNull(result);
            Assert.True(UIBattleMap.Instance == null);
            Assert.All(enemyPawns, p => Assert.True((int)p.health <= 0));
            Assert.True(player.IsAlive());
            // Each enemy pawn is worth 20 experience to the winning group; three enemies would add
            // 60.
            Assert.Equal(xp + 20 * enemyPawns.Length, player.expirience);
            // The loot holds the first enemy's bat and that pawn is left with no weapon, so the
            // item moved from pawn to loot.
            Assert.Contains(result.battleResult.items, item => item.dataID == "bat");
            Assert.Null(enemyPawns[0].weapon);

            // Close is the only step here that removes the result window.
            Program.Play("@click Close");
            Assert.True(UnityEngine.Object.FindObjectOfType<UIBattleResult>() == null);
        }

        [Fact]
        public void DangerZone_AStepInsideStartsRandBattleAtTheZonesChance()
        {
            // The rules read their chances when the start activates them: the zone's at 100, no roadside events.
            GameFixture.Boot();
            // Both chances are read as strings, with 15 as the default, and written back in
            // finally. The forced values (zone 100, roadside 0) therefore reach only the rules
            // that StartGame activates, not later tests.
            ConfigMap config = CONFIG_LOADER.GAMEPLAY_CONFIG;
            string zone = "15", roadside = "15";
            config.GetString("world_conqueror_triggerChance", ref zone);
            config.GetString("randomEvents_eventChance", ref roadside);
            config.Set("world_conqueror_triggerChance", 100);
            config.Set("randomEvents_eventChance", 0);
            try { GameFixture.StartGame(); }
            finally { config.Set("world_conqueror_triggerChance", zone); config.Set("randomEvents_eventChance", roadside); }
            RefugeesGame.GetRules().DeactivateRule(typeof(WorldGroupsRule));
            RefugeesGame.GetCurrentSession().NewDay(); // the zone spreads from 5,0
            ValuesStorage.Main.SetBool("did_show_battle_tutorial", true);

            Program.Play("@click tile_5x0");
            Program.Play("@click tile_5x0");
            GameFixture.WaitUntil(() => UIBattleMap.Instance != null, 10f);

            Assert.NotNull(UIBattleMap.Instance);
            // Links the opened map to a trigger that fired: a dataID starting with rand_battle and
            // its invoked flag set.
            Assert.Contains(TriggersManager.GetAllTriggers(), t => t.dataID.StartsWith("rand_battle") && t.invoked);
        }

        [Fact]
        public void BattleCard_ShowsThePawnsBruteforce_AClickOnHideSetsHide()
        {
            GameFixture.StartGame();
            ValuesStorage.Main.SetBool("did_show_battle_tutorial", true);
            Program.Play("rand_battle");
            // cardsA[1] is the second player pawn's card, which the test expects to start on
            // BRUTEFORCE.
            UIBattlePawncard card = UIBattleMap.Instance.cardsA[1];
            Assert.Equal(BATTLEPAWN_TACTIC.BRUTEFORCE, card.controller.tactic);
            // The three toggles mirror the tactic, and only the middle one is on for BRUTEFORCE.
            Assert.Equal(new[] { false, true, false }, card.buttons.Select(b => b.ToggleOn));

            Program.Play("@click CardA1/Hide");
            Assert.Equal(BATTLEPAWN_TACTIC.HIDE, card.controller.tactic);
        }

        [Fact]
        public void Damage_CritOnlyWithAHit_BrokenWeaponWeak_DeathFreesTheSpot()
        {
            // Only b sits on a spot, so its death can be seen freeing that spot.
            var spot = new BattleSpot("s");
            BattlepawnController a = Fighter(0, BATTLEPAWN_TACTIC.BRUTEFORCE, null);
            BattlepawnController b = Fighter(1, BATTLEPAWN_TACTIC.BRUTEFORCE, spot);

            // Built from a fresh bat: criticalDamage 100 is expected to give WeaponHit(25, 25) and
            // 0 to give (25, 0). At weapon health 0 the damage must fall below minDamage and the
            // crit must drop to 0.
            var bat = new WeaponHelper(EntityManager.Instantiate<Item>("bat"));
            bat.criticalDamage = 100;
            Assert.Equal(new WeaponHit(25, 25), bat.CalculateDamage());
            bat.criticalDamage = 0;
            Assert.Equal(new WeaponHit(25, 0), bat.CalculateDamage());
            bat.health = 0;
            WeaponHit broken = bat.CalculateDamage();
            Assert.InRange(broken.damage, 0, bat.minDamage - 1);
            Assert.Equal(0, broken.critDamage);

            int health = (int)b.pawn.health;
            // A crit without damage does nothing: 0 damage with 30 crit leaves health unchanged,
            // while 10 damage with 5 crit takes 15, the crit added to the hit.
            b.TakeDamage(Hit(a, b, 0, 30));
            Assert.Equal(health, (int)b.pawn.health);
            b.TakeDamage(Hit(a, b, 10, 5));
            Assert.Equal(health - 15, (int)b.pawn.health);
            // A hit equal to the remaining health kills: the controller becomes invalid, its spot
            // is cleared, and the runner's last events hold a DEATH_ID.
            b.TakeDamage(Hit(a, b, health, 0));
            Assert.False(b.IsValid());
            Assert.Null(b.spot);
            Assert.Contains(b.runner.GetLastEvents(), e => e.typeID == BattlepawnController.DEATH_ID);
        }

        [Fact]
        public void Cover_AHiderWithHighDefenseIsMissed_ABruteIsAlwaysHit()
        {
            // Spot defense 3 adds to the hider's 30 to make 33, while the brute on the same spot
            // keeps 30, so the spot's defense counts only for HIDE.
            var spot = new BattleSpot("s") { defense = 3 };
            BattlepawnController ai = Fighter(1, BATTLEPAWN_TACTIC.BRUTEFORCE, null);
            BattlepawnController hider = Fighter(0, BATTLEPAWN_TACTIC.HIDE, spot, defense: 30);
            BattlepawnController brute = Fighter(0, BATTLEPAWN_TACTIC.BRUTEFORCE, spot, defense: 30);
            Assert.Equal(33, hider.defense);
            Assert.Equal(30, brute.defense);

            // Twenty rounds each, so a hider who is only sometimes missed, or a brute only
            // sometimes hit, fails the loop.
            for (int i = 0; i < 20; i++)
            {
                DamageInfo atHider = Hit(ai, hider, 50, 10);
                // OnAttack rewrites the hit in place through ref: against the hider it becomes (0,
                // 0) and is tagged HIDE_ID.
                ai.behaviour.OnAttack(ref atHider);
                Assert.Equal(new WeaponHit(0, 0), atHider.hit);
                Assert.Equal(BattlepawnController.HIDE_ID, atHider.einfo.typeID);

                DamageInfo atBrute = Hit(ai, brute, 50, 10);
                ai.behaviour.OnAttack(ref atBrute);
                Assert.NotEqual(0, atBrute.hit.damage);
            }
        }

        [Theory]
        [InlineData(BATTLEPAWN_TACTIC.BRUTEFORCE, 6, 3, 3, 10, true)]
        [InlineData(BATTLEPAWN_TACTIC.STEALTH, 3, 5, 3, 20, true)]
        [InlineData(BATTLEPAWN_TACTIC.HIDE, 3, 3, 4, 5, false)]
        public void Tactic_PicksTheSpotBonus_TheTurnAndTheDamageTaken(BATTLEPAWN_TACTIC tactic, int attack, int agility, int defense, int taken, bool attacks)
        {
            // Spot bonus is attack 3, agility 2, defense 1 on base stats of 3. Each tactic takes
            // only its own stat's bonus, as the rows show: BRUTEFORCE attack 6, STEALTH agility 5,
            // HIDE defense 4.
            var spot = new BattleSpot("s") { attack = 3, agility = 2, defense = 1 };
            BattlepawnController me = Fighter(0, tactic, spot);
            BattlepawnController enemy = Fighter(1, BATTLEPAWN_TACTIC.BRUTEFORCE, new BattleSpot("e"));
            Assert.Equal(new[] { attack, agility, defense }, new[] { me.attack, me.agility, me.defense });

            // Taken damage: defense 0 leaves the whole hit, stealth doubles it, hiding halves it.
            me.defense = 0;
            DamageInfo hit = Hit(enemy, me, 10, 0);
            me.behaviour.OnTakeDamage(ref hit);
            Assert.Equal(taken, hit.hit.damage);

            // With beenHit cleared and a target set, Turn's first logged event is ATTACK_ID for
            // the attacking tactics and HIDE_ID for HIDE, whose enemy keeps its health.
            me.beenHit = false;
            me.targetEnemy = enemy;
            int health = (int)enemy.pawn.health;
            me.Turn();
            Assert.Equal(attacks ? BattlepawnController.ATTACK_ID : BattlepawnController.HIDE_ID, me.runner.GetLastEvents()[0].typeID);
            Assert.Equal(attacks, (int)enemy.pawn.health < health);
        }

        [Fact]
        public void Stealth_FirstStrikeOnAnUnawareTargetDealsTheWeaponsMaximum()
        {
            // With attack 0, the first strike on an enemy whose state is not yet BATTLE turns (35,
            // 0) into (35, 20). Once the enemy is in BATTLE state, the same strike deals 0.
            BattlepawnController me = Fighter(0, BATTLEPAWN_TACTIC.STEALTH, new BattleSpot("s"), attack: 0);
            BattlepawnController enemy = Fighter(1, BATTLEPAWN_TACTIC.BRUTEFORCE, null);
            me.pawn.weapon = EntityManager.Instantiate<Item>("pistol");

            DamageInfo hit = Hit(me, enemy, 35, 0);
            me.behaviour.OnAttack(ref hit);
            Assert.Equal(new WeaponHit(35, 20), hit.hit);

            enemy.state = BATTLEPAWN_STATE.BATTLE;
            hit = Hit(me, enemy, 35, 0);
            me.behaviour.OnAttack(ref hit);
            Assert.Equal(0, hit.hit.damage);
        }

        [Fact]
        public void Spot_FullForItsGroup_StillFreeForTheOtherSide()
        {
            // maxPawns 1 counts each group separately: one group-0 fighter fills the spot for
            // group 0 while group 1 can still enter, and Free also clears the fighter's own spot
            // field.
            var spot = new BattleSpot("s", maxPawns: 1);
            BattlepawnController first = Fighter(0, BATTLEPAWN_TACTIC.BRUTEFORCE, null);
            BattlepawnController second = Fighter(0, BATTLEPAWN_TACTIC.BRUTEFORCE, null);
            BattlepawnController enemy = Fighter(1, BATTLEPAWN_TACTIC.BRUTEFORCE, null);

            Assert.True(spot.IsFree(first));
            spot.Fill(first);
            Assert.False(spot.IsFree(second));
            Assert.True(spot.IsFree(enemy));
            spot.Free(first);
            Assert.True(spot.IsFree(second));
            Assert.Null(first.spot);
        }
    }
}
