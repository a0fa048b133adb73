/*
 * Plays real game sessions on the world map and checks event points, the other groups, roadside
 * and stress events and the danger zone's growth. Each test begins with Start, which boots a fresh
 * game with the roadside and stress chances it asks for and then restores the shared gameplay
 * config. Tests move groups with Walk or with console commands sent through Program.Play, and read
 * outcomes through Invoked, which checks the trigger manager. Most tests turn off the other
 * groups' rule first, so that the player's moves are the only ones that happen.
 */
using System.Collections.Generic;
using System.Linq;
using Refugees.Common.Types;
using Refugees.Config;
using Refugees.Game;
using Refugees.Game.Controllers;
using Refugees.Game.Entities;
using Refugees.Host;
using Xunit;

namespace Refugees.Tests
{
    /// <summary>The world map's events: event points, the other groups, roadside events and the danger zone.</summary>
    [FromMainMenu]
    public class WorldEventsTests
    {
        [Fact]
        public void EventPointInViewOpensAndOffersItsTriggerAtThePlayersTile()
        {
            PawnsGroup player = Start(0);
            StopOtherGroups();
            World world = RefugeesGame.GetWorld();
            // Every tile tagged gen_event must yield exactly one event point.
            Assert.Equal(Map.GetInstance().GetTilesWithTags("gen_event").Count, world.points.points.Count);
            EventPoint point = world.points.GetPointAt(new IntVector2(1, 3));
            MapMark mark = world.GetMarkAt(point.location);
            // An unseen point shows "?"; once the player reaches 2,3 the mark's id must be the
            // point's type in lower case.
            Assert.Equal("?", mark.info.id);

            Walk(Controller(player), 2, 3);
            Assert.Equal(point.pointType.ToString().ToLower(), mark.info.id);

            Walk(Controller(player), 1, 3);
            // Any type that is neither LOOT nor TRADE is expected to be offered as "Quest".
            string name = point.pointType == POINT_TYPE.LOOT ? "Loot" : point.pointType == POINT_TYPE.TRADE ? "Trade" : "Quest";
            Assert.Contains(PlayerHUD.instance.m_actions, a => a.name.ToString() == name);
            Program.Play("@click " + name);
            // The HUD action must invoke a trigger whose id starts with its lowercased name plus
            // "_point", e.g. "Loot" gives "loot_point".
            Assert.True(Invoked(name.ToLower() + "_point"));
        }

        [Fact]
        public void OtherGroupsMoveOnAGameMoveAndAHostileOneOnThePlayersTileForcesItsTrigger()
        {
            PawnsGroup player = Start(0);
            List<WPGController> others = Others(player);
            // Each other group's tile is recorded before the player's move, for comparison once
            // they all stop.
            Dictionary<WPGController, IntVector2> before = others.ToDictionary(c => c, c => (IntVector2)c.Target.woldLocation);

            Walk(Controller(player), 2, 1);
            GameFixture.WaitUntil(() => others.All(c => !c.groupComponent.IsMoving()), 10f);
            // Only one group has to have moved, not all of them.
            Assert.Contains(others, c => (IntVector2)c.Target.woldLocation != before[c]);

            // A group tagged marauders or soliders is taken as hostile.
            WPGController hostile = others.First(c => c.Target.tags.Contains("marauders") || c.Target.tags.Contains("soliders"));
            ValuesStorage.Main.SetBool("did_show_battle_tutorial", true);
            Walk(hostile, 2, 1);
            Assert.True(Invoked("group_attack"));
            // The game must record the attacking group's id as the one the player is dealing with.
            Assert.Equal(hostile.Target.InstanceID, ValuesStorage.Main.GetString("OTHER_GROUP_ID_INTER"));
        }

        [Fact]
        public void RoadsideEventFiresOnAMove()
        {
            PawnsGroup player = Start(100);
            StopOtherGroups();
            Walk(Controller(player), 2, 1);
            Assert.True(Invoked("roadside_event"));
        }

        [Fact]
        public void BothRoadsideEventsInTwoMoves_TheBridgesEditGroupWindowKeepsTheChosenPawns()
        {
            PawnsGroup player = Start(100);
            StopOtherGroups();
            Pawn[] pawns = player.GetPawns();
            // Sorting lets the two events come in either order: exactly one of the two moves must
            // be the bridge.
            var bridge = new List<bool>();   // per move, whether its event (running until confirmed) was the bridge
            foreach (int x in new[] { 1, 2 })
            {
                Walk(Controller(player), x, 1);
                Assert.True(Invoked("roadside_event"));
                bridge.Add(Invoked("roadside_event_bridge"));
                Program.Play("@key Return");   // the event's notice; the bridge's then opens the window
                if (!bridge.Last()) continue;
                Program.Play("@click UIEditGroupWindow(Clone)/Pawns/Pawn1");
                Program.Play("@click UIEditGroupWindow(Clone)/Pawns/Pawn3");
                Program.Play("@click UIEditGroupWindow(Clone)/Done");
                Program.Play("@key Return");
            }
            Assert.Equal(new[] { false, true }, bridge.OrderBy(b => b));
            // Picking Pawn1 and Pawn3 in the window must leave the group with its first and third
            // original pawns, in that order.
            Assert.Equal(new[] { pawns[0], pawns[2] }, player.GetPawns());
        }

        [Fact]
        public void AStressedGroupMeetsAStressEventWithinFiveMoves()
        {
            PawnsGroup player = Start(0, 100);
            StopOtherGroups();
            Program.Play("player set stress 100");
            // The rule rolls on one move in five (the moves of the start count too), and a stress event stops the walk.
            for (int x = 3; x < 8 && !Invoked("stress_event_0"); x++) Walk(Controller(player), x % 2 + 2, 2);
            // The notice may appear after the walk ends, so the test waits up to two seconds for
            // it.
            GameFixture.WaitUntil(() => UnityEngine.Object.FindObjectOfType<UINotificationWindow>() != null, 2f);
            Assert.True(Invoked("stress_event_0"));
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<UINotificationWindow>());
        }

        [Fact]
        public void DangerZoneGrowsOnANewDay()
        {
            // The first other group is placed straight on 5,0 by setting its location, without
            // walking there.
            PawnsGroup other = Others(Start(0))[0].Target;
            other.woldLocation = new SIntVector2(new IntVector2(5, 0));
            // The first fraction is used as the danger zone, and it must start out empty.
            WorldFraction zone = RefugeesGame.GetWorld().conquere.fractions[0];
            GameSession session = RefugeesGame.GetCurrentSession();
            Assert.Empty(zone.locations);

            session.NewDay();
            // On the first new day the zone takes exactly the tile the other group was put on.
            Assert.Equal(new[] { new IntVector2(5, 0) }, zone.locations);
            Assert.All(other.GetPawns(), p => Assert.True((int)p.health <= 0)); // a group that the zone takes is wiped out
            // Up to thirty more days pass, stopping as soon as the zone holds more than one tile.
            for (int day = 0; day < 30 && zone.locations.Count == 1; day++) session.NewDay();
            Assert.True(zone.locations.Count > 1);
            // However the zone spreads, each of its locations must be a real tile of the map.
            Assert.All(zone.locations, l => Assert.NotNull(Map.GetInstance().GetTileByLocation(l)));
        }

        [Fact]
        public void NoRoadsideEventOnAnEventPoint()
        {
            PawnsGroup player = Start(100);
            StopOtherGroups();
            // The player first steps to 2,3 by console command and waits for the action queue, so
            // that the next walk is a single step onto the event point at 1,3.
            Program.Play("player move 2,3");
            GameFixture.WaitUntil(ActionsHighway.IsEmpty, 5f);
            Walk(Controller(player), 1, 3);
            // Even with the roadside chance at 100, stepping onto an event point must not fire a
            // roadside event.
            Assert.False(Invoked("roadside_event"));
        }

        [Fact]
        public void NeutralGroupBesideThePlayerIsOfferedNotForced()
        {
            PawnsGroup player = Start(0);
            WPGController neutral = Others(player).First(c => c.Target.tags.Contains("refugees") || c.Target.tags.Contains("journalists"));
            IntVector2 at = neutral.Target.woldLocation;
            // The player goes to the tile just left of the neutral group, or just right of it when
            // the group stands at x = 0.
            Program.Play("player move " + (at.x == 0 ? 1 : at.x - 1) + "," + at.y);
            GameFixture.WaitUntil(ActionsHighway.IsEmpty, 5f);

            // The rule must return exactly one trigger, a group_trade one, while that trigger
            // stays uninvoked.
            Assert.True(RefugeesGame.GetRules().GetRule<WorldGroupsRule>().GetTriggers(out List<Trigger> triggers));
            Assert.StartsWith("group_trade", triggers.Single().dataID);
            Assert.False(Invoked("group_trade"));
        }

        /// <summary>A new game whose roadside and stress events come with the given chances (the rules read them when the start
        /// activates them).</summary>
        static PawnsGroup Start(int roadsideChance, int stressChance = 0)
        {
            GameFixture.Boot();
            ConfigMap config = CONFIG_LOADER.GAMEPLAY_CONFIG;
            string[] keys = { "randomEvents_eventChance", "stress_eventChance" };
            // The current values are read first; a key the config lacks is restored as "0".
            string[] chances = keys.Select(key => { string chance = "0"; config.GetString(key, ref chance); return chance; }).ToArray();
            config.Set(keys[0], roadsideChance);
            config.Set(keys[1], stressChance);
            // The finally block puts the original chances back even if the start throws, so later
            // tests see the config unchanged.
            try { return GameFixture.StartGame(); }
            finally { for (int i = 0; i < keys.Length; i++) config.Set(keys[i], chances[i]); }
        }

        /// <summary>The other groups stay where they are (their rule off), so that none walks into the player's way.</summary>
        static void StopOtherGroups() { RefugeesGame.GetRules().DeactivateRule(typeof(WorldGroupsRule)); }

        static WPGController Controller(PawnsGroup group) { return WorldPGManager.instance.GetController(group.InstanceID); }

        static List<WPGController> Others(PawnsGroup player)
        {
            // Every controller except the player's own, in the manager's order.
            return WorldPGManager.instance.GetAllControllers().Where(c => c.Target != player).ToList();
        }

        /// <summary>Walks the controller's group along the path the game finds, until it stands on x,y.</summary>
        static void Walk(WPGController c, int x, int y)
        {
            var to = new IntVector2(x, y);
            c.groupComponent.MoveAlong(Refugees.Pathfinding.Pathfinding.FindPath(c.groupComponent.currentTile, Map.GetInstance().GetTileByLocation(to)));
            // The wait gives up after ten seconds, and the assertion below checks the tile the
            // group really ended on.
            GameFixture.WaitUntil(() => c.groupComponent.currentTile.location == to && !c.groupComponent.IsMoving(), 10f);
            Assert.Equal(to, c.groupComponent.currentTile.location);
        }

        static bool Invoked(string trigger)
        {
            // The match is by prefix, so "roadside_event" is also met by "roadside_event_bridge",
            // and any one invoked trigger is enough.
            return TriggersManager.GetAllTriggers().Any(t => t.dataID.StartsWith(trigger) && t.invoked);
        }
    }
}
