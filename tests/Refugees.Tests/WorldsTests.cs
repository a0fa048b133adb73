using System.Linq;
using Refugees.Common.Types;
using Refugees.Game;
using Refugees.Game.Controllers;
using Refugees.Game.Entities;
using Refugees.Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Refugees.Tests
{
    /// <summary>
    /// The other maps that triggers load (SetWorldIndex, LoadNewWorld): the metro (World_1) and back, and the hexagon
    /// world (World_2) with its fog; each world entered gets its own event points.
    /// </summary>
    [FromMainMenu]
    public class WorldsTests
    {
        static bool HasController(PawnsGroup group)
        {
            return WorldPGManager.instance != null && WorldPGManager.instance.ControllerExist(group.InstanceID);
        }

        [Fact]
        public void MetroTrigger_TakesTheGroupToTheMetro_ItsLastStationBringsItBack()
        {
            PawnsGroup group = GameFixture.StartGame();
            GameSession session = RefugeesGame.GetCurrentSession();
            var pawns = group.pawns.Select(p => (Pawn)p).ToList();

            Program.Play("trigger invoke metro");
            GameFixture.WaitUntil(() => Map.GetInstance() is MetroMap && HasController(group), 5f);
            Assert.Equal("World_1", SceneManager.GetActiveScene().name);
            Assert.Equal(1, session.m_worldIndex);
            Assert.Equal(new IntVector2(0, 1), WorldPGManager.instance.GetController(group.InstanceID).groupComponent.currentTile.location);

            Program.Play("player move 0,4");
            GameFixture.WaitUntil(() => Map.GetInstance() is GridMap && HasController(group), 5f);
            Assert.Equal("World_0", SceneManager.GetActiveScene().name);
            Assert.Equal(0, session.m_worldIndex);
            Assert.Same(session, RefugeesGame.GetCurrentSession());
            Assert.Same(group, RefugeesGame.GetPlayerGroup());
            Assert.Equal(pawns, group.pawns.Select(p => (Pawn)p).ToList());
            Assert.Equal(new IntVector2(2, 2), WorldPGManager.instance.GetController(group.InstanceID).groupComponent.currentTile.location);
            AssertPointsOnTheEventTiles_TheirButtonRunsTheirTrigger();
        }

        /// <summary>The world entered has its own event points; on one of them the HUD's button runs the point's trigger.</summary>
        static void AssertPointsOnTheEventTiles_TheirButtonRunsTheirTrigger()
        {
            var tiles = Map.GetInstance().GetTilesWithTags("gen_event").Select(t => t.location).OrderBy(l => l.ToString());
            var points = RefugeesGame.GetWorld().points.points;
            Assert.NotEmpty(tiles);
            Assert.Equal(tiles, points.Select(p => p.location).OrderBy(l => l.ToString()));

            Program.Play("player move " + points[0].location.x + "," + points[0].location.y);
            GameFixture.WaitUntil(ActionsHighway.IsEmpty, 5f);
            Program.Play("@click " + PlayerHUD.instance.m_actions.Single().name);
            Assert.Contains(TriggersManager.GetAllTriggers(), t => t.dataID.Contains("_point") && t.invoked);
        }

        /// <summary>
        /// On the hexagon layout (odd columns half a tile up) a tile's neighbours are the six tiles around it, and the
        /// fog clears the tiles whose centres lie within the group's view radius (+0.5) of its own.
        /// </summary>
        [Fact]
        public void HexagonWorld_Loads_NeighboursAreTheSixAround_FogClearsTheViewRadius()
        {
            PawnsGroup group = GameFixture.StartGame();

            Program.Play("trigger invoke hexagon_world");
            GameFixture.WaitUntil(() => Map.GetInstance() is HexagonMap && HasController(group), 5f);
            Assert.Equal("World_2", SceneManager.GetActiveScene().name);
            Map map = Map.GetInstance();
            FogOfWar fog = FogOfWar.GetInstance();
            Assert.IsType<HexagonFogOfWar>(fog);

            foreach (Tile tile in map.allTiles)
            {
                var around = map.allTiles.Where(t => t != tile && Vector3.Distance(t.transform.position, tile.transform.position) < 1.2f);
                Assert.Equal(around.OrderBy(t => t.name), map.GetNeighbors(tile).OrderBy(t => t.name));
            }

            var inView = map.GetInRadius(group.woldLocation, group.GetViewRadius());
            Assert.Contains(map.allTiles, t => !inView.Contains(t));
            foreach (Tile tile in map.allTiles)
            {
                Assert.Equal(inView.Contains(tile), fog.IsEmpty(tile.location));
            }
            AssertPointsOnTheEventTiles_TheirButtonRunsTheirTrigger();
        }
    }
}
