/*
 * Tests travel on the world map from the first click to the end of a walk. A tile click goes
 * through the engine's raycast, the player's behaviour plans a path, and a second click makes the
 * group walk it step by step, paying energy for each step while the fog clears around it. Resting
 * is driven through the console. The pathfinder and the energy rule are also called directly on
 * tiles whose types a test changes. Every test starts through the local StartGame, which switches
 * off the rules that add other groups, points and events and marks the camp tutorial as seen.
 */
using System.Linq;
using Refugees.Common.Types;
using Refugees.Game;
using Refugees.Game.Controllers;
using Refugees.Game.Entities;
using Refugees.Game.Perks;
using Refugees.Game.Rules;
using Refugees.Host;
using Refugees.Pathfinding;
using UnityEngine;
using Xunit;

namespace Refugees.Tests
{
    /// <summary>
    /// Travel on the world map: a tile clicked through the engine's raycast, the path, the walk with its energy
    /// cost, the fog cleared by the view radius, and rest; then the rules they rest on.
    /// </summary>
    [FromMainMenu]
    public class TravelTests
    {
        /// <summary>A new game (group of five on tile 2,2 with 100 energy) without the rules that put groups, points
        /// and random events in the way, and past the camp tutorial that the first empty energy starts.</summary>
        static PawnsGroup StartGame()
        {
            // The deactivated rules would put groups, points and random events on the map, which
            // could block or stop a walk.
            PawnsGroup player = GameFixture.StartGame();
            RulesManager rules = RefugeesGame.GetRules();
            foreach (var rule in new[] { typeof(WorldGroupsRule), typeof(WorldPointsRule), typeof(RandomEventsRule), typeof(WorldConqueror) })
                rules.DeactivateRule(rule);
            // Marks the tutorial as seen, so running out of energy does not open it during a test.
            ValuesStorage.Main.SetBool("tutorial_camp_energy", true);
            return player;
        }

        /// <summary>
        /// The world controller is looked up by the group's InstanceID.
        /// </summary>
        static WPGController Controller(PawnsGroup group) { return WorldPGManager.instance.GetController(group.InstanceID); }

        static Tile T(int x, int y) { return Map.GetInstance().GetTileByLocation(new IntVector2(x, y)); }

        /// <summary>
        /// Both must be false: a group that has stopped moving can still be busy.
        /// </summary>
        static void WaitUntilStill(WorldPG walker) { GameFixture.WaitUntil(() => !walker.IsMoving() && !walker.IsBusy(), 10f); }

        /// <summary>Clicks the tile twice (plan, then walk) and runs frames until the walk has ended.</summary>
        static void WalkTo(PawnsGroup group, string tile)
        {
            // The first click plans the path and the second walks it.
            Program.Play("@click " + tile);
            Program.Play("@click " + tile);
            WaitUntilStill(Controller(group).groupComponent);
        }

        [Fact]
        public void ClickedTileShowsThePath_SecondClickWalksIt_StopAndContinue_EachStepCostsEnergy_FogClearsAroundIt()
        {
            PawnsGroup player = StartGame();
            FogOfWar fog = FogOfWar.GetInstance();
            // At the start, tile 5,5 lies under fog.
            Assert.False(fog.IsEmpty(new IntVector2(5, 5)));

            Program.Play("@click tile_5x5");
            var input = (WPGPlayerBehaviour)Controller(player).behaviourComponent;
            // The path leaves out the start tile 2,2 and goes diagonally, one tile per step.
            Assert.Equal(new[] { T(3, 3), T(4, 4), T(5, 5) }, input.GetSelectedPath().Points);
            // One click only plans; the group has not moved yet.
            Assert.Equal(new IntVector2(2, 2), (IntVector2)player.woldLocation);

            WorldPG walker = Controller(player).groupComponent;
            Program.Play("@click tile_5x5");
            // Stop is pressed right after the walk starts, and the group halts after its first
            // step, on 3,3.
            Program.Play("@click Stop");
            WaitUntilStill(walker);
            Assert.Equal(new IntVector2(3, 3), (IntVector2)player.woldLocation);

            Program.Play("@click Continue");
            WaitUntilStill(walker);
            Assert.Equal(new IntVector2(5, 5), (IntVector2)player.woldLocation);
            Assert.Equal(T(5, 5), walker.currentTile);
            // Three steps at 3 energy each: 100 - 9 = 91.
            Assert.Equal(100 - 3 * 3, (int)player.energy);
            Assert.True(fog.IsEmpty(new IntVector2(5, 5)));
        }

        [Fact]
        public void DraggingTheMapPansTheCameraAgainstThePointer_AndPlansNoPath()
        {
            PawnsGroup player = StartGame();
            UnityEngine.Camera camera = UnityEngine.Camera.main;
            Vector3 start = camera.transform.position;
            // The screen distance in pixels between two neighbouring tiles, measured the same way
            // the drag moves the pointer.
            float pixels = camera.WorldToScreenPoint(T(3, 2).transform.position).x - camera.WorldToScreenPoint(T(2, 2).transform.position).x;

            Program.Play("@drag tile_2x2 tile_3x2");

            // Mouse X is the pixels moved times the engine's default sensitivity 0.1; the pan moves the camera against it.
            float sensitivity = camera.GetComponent<Refugees.Camera.CameraController>().mouseSensivity;
            Assert.Equal(start.x - pixels * 0.1f * sensitivity, camera.transform.position.x, 3);
            Assert.Equal(start.z, camera.transform.position.z, 3);
            // A drag plans no path.
            Assert.Equal(0, ((WPGPlayerBehaviour)Controller(player).behaviourComponent).GetSelectedPath().Count);
        }

        [Fact]
        public void PathfindingTakesTheCheaperWayAroundSlowAndBlockedTiles_NoWayGivesAnEmptyPath()
        {
            StartGame();
            T(1, 0).type = TILE_TYPE.SLOW;
            // With 1,0 slow, the path goes diagonally through 1,1 instead: two steps either way,
            // but no slow tile.
            Assert.Equal(new[] { T(1, 1), T(2, 0) }, Pathfinding.Pathfinding.FindPath(T(0, 0), T(2, 0)).Points);

            // A wall over column 1, rows 0 to 4, leaves 1,5 as the only gap, so the path must go
            // through it.
            for (int y = 0; y < 5; y++) T(1, y).type = TILE_TYPE.UNWALKBALE;
            Path around = Pathfinding.Pathfinding.FindPath(T(0, 0), T(2, 0));
            Assert.Contains(T(1, 5), around.Points);
            Assert.DoesNotContain(around.Points, t => t.type == TILE_TYPE.UNWALKBALE);
            Assert.Equal(T(2, 0), around.GetLastPoint());

            T(1, 5).type = TILE_TYPE.UNWALKBALE;
            // With the last gap closed, there is no way through, and the path has no points.
            Assert.Equal(0, Pathfinding.Pathfinding.FindPath(T(0, 0), T(2, 0)).Count);
        }

        [Fact]
        public void SlowTilesCostDoubleEnergy_AndTheGroupStopsWhereItsEnergyRunsOut()
        {
            PawnsGroup player = StartGame();
            var path = new Path(new[] { T(3, 3), T(4, 4) });
            T(3, 3).type = TILE_TYPE.SLOW;
            // (2 + 1) * 3 = 9: the slow tile counts twice and the normal tile once, at 3 energy
            // each.
            Assert.Equal((2 + 1) * 3, RefugeesGame.GetRules().GetRule<GroupEnergyRule>().GetWalkCost(player, ref path));
            T(3, 3).type = TILE_TYPE.NORMAL;

            player.energy.value = 5;
            WalkTo(player, "tile_5x5");
            // 5 energy pays the first step (5 - 3 = 2); the second step to 4,4 is still taken and
            // leaves 0; the walk ends there, short of 5,5.
            Assert.Equal(new IntVector2(4, 4), (IntVector2)player.woldLocation);
            Assert.Equal(0, (int)player.energy);
        }

        [Fact]
        public void FogClearsAsFarAsTheGroupSees_AFarsightedPawnSeesFurther()
        {
            PawnsGroup player = StartGame();
            FogOfWar fog = FogOfWar.GetInstance();
            var corner = new IntVector2(0, 5);

            WalkTo(player, "tile_3x2");
            // From 3,2 the corner 0,5 is still under fog.
            Assert.False(fog.IsEmpty(corner));

            Pawn pawn = player.GetPawns()[0];
            Perk perk = new FarsightedPerk();
            // The perk is appended and activated by hand, which is what SetGame does for a loaded
            // pawn.
            pawn.perks = pawn.perks.Append(perk).ToArray();
            perk.Activate(pawn.InstanceID);
            // From 3,3 the corner is 3.6 away: out of the plain radius 3 (+0.5), in the farsighted 5.
            WalkTo(player, "tile_3x3");
            Assert.Equal(new IntVector2(3, 3), (IntVector2)player.woldLocation);
            Assert.True(fog.IsEmpty(corner));
        }

        [Fact]
        public void RestPassesDaysAndGivesEnergyBack_ThenTheHudReturnsToTravel()
        {
            PawnsGroup player = StartGame();
            player.energy.value = 10;
            int day = RefugeesGame.GetCurrentDay();

            Program.Play("past_time 1");
            // Frames run until the HUD is back in its travel mode and the highway is empty, for up
            // to 10 seconds.
            GameFixture.WaitUntil(() => PlayerHUD.instance.m_mode == PlayerHUD.instance.activeMode && ActionsHighway.IsEmpty(), 10f);
            // The rest ends two days later, with 25 energy given per day: 10 + 2 * 25 = 60.
            Assert.Equal(day + 2, RefugeesGame.GetCurrentDay());
            Assert.Equal(10 + 2 * 25, (int)player.energy);
            // The time scale is back at 1 after the rest.
            Assert.Equal(1f, Time.timeScale);
        }
    }
}
