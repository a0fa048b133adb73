/*
 * Common types are checked by exercising them through real game code. IntVector2 locations are
 * tested by pathfinding on a small GridMap. The SM text format is tested by round trips through
 * ReadBack, and event routing by achievements listening on MessageSystem. Also covered are
 * location parsing by a script action, sprite loading by a sprite property, and the
 * RANDOM_LOCATION storage command. Any test that swaps globals (ValuesStorage.Main,
 * RefugeesGame.currentSession), activates listeners or creates scene objects undoes that in
 * finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using FastSerialization;
using FastSerialization.SM;
using Refugees.Common.Types;
using Refugees.Game;
using Refugees.Game.Entities;
using Steamworks;
using UnityEngine;
using Xunit;

namespace Refugees.Tests
{
    /// <summary>
    /// The rules of the game's common types (IntVector2, EventID, EventGroup) as the game's code uses them.
    /// </summary>
    public class CommonTypesTests
    {
        [Fact]
        public void Pathfinding_FindsDetourOverIntVector2Locations_EmptyWhenWalledOff()
        {
            var go = new GameObject("test_grid_map");
            GridMap map = go.AddComponent<GridMap>();
            map.width = 3;
            map.length = 3;
            // The grid is generated only after width and length are set, and tiles can be looked
            // up only after this call.
            map.GenerateGrid();
            try
            {
                // A wall at x = 1 with its one gap at (1,2).
                map.GetTileByLocation(new IntVector2(1, 0)).type = TILE_TYPE.UNWALKBALE;
                map.GetTileByLocation(new IntVector2(1, 1)).type = TILE_TYPE.UNWALKBALE;
                Tile start = map.GetTileByLocation(IntVector2.zero);
                Tile finish = map.GetTileByLocation(new IntVector2(2, 0));

                var steps = new List<string>();
                foreach (Tile t in Pathfinding.Pathfinding.FindPath(start, finish).Points) steps.Add(t.location.ToString());
                // The points leave out the start tile and end on the finish tile. Steps such as
                // (0,1) to (1,2) are diagonal, which is how the path gets through the gap at
                // (1,2).
                Assert.Equal(new[] { "0,1", "1,2", "2,1", "2,0" }, steps);

                map.GetTileByLocation(new IntVector2(1, 2)).type = TILE_TYPE.UNWALKBALE;
                // The FindPath result is used as a bool, and it is false once the only gap is
                // walled too.
                Assert.False(Pathfinding.Pathfinding.FindPath(start, finish));
            }
            finally
            {
                // Unity's Destroy takes effect only at the end of a frame, so one frame is run to
                // actually remove the map before the next test.
                UnityEngine.Object.Destroy(go);
                EngineHost.RunFrame();
            }
        }

        /// <summary>Written in the SM text format, then read back as the game reads a data file (AchievementManager.Init).</summary>
        static T ReadBack<T>(IFSSerializable written) where T : IFSSerializable, new()
        {
            var stream = new MemoryStream();
            var writer = new SM_Serializer(written.ToMap(), stream);
            writer.Write();
            writer.Close();
            // The data is turned into text and parsed again from a fresh stream, so whatever is
            // read back comes only from the written text.
            string text = Encoding.UTF8.GetString(stream.ToArray());

            var map = new SMAP();
            new SM_Serializer(map, new MemoryStream(Encoding.UTF8.GetBytes(text))).Read();
            var read = new T();
            // Only OnDeserialize fills the new instance, which is why T needs a parameterless
            // constructor.
            read.OnDeserialize(map);
            return read;
        }

        static bool Unlocked(string id)
        {
            bool achieved;
            // The bool that GetAchievement returns is ignored; only the out value is reported.
            SteamUserStats.GetAchievement(id, out achieved);
            return achieved;
        }

        [Fact]
        public void MessageSystem_ReachesListenerByEventIdAndGroupReadBackFromSmFormat()
        {
            // A fresh Guid in the ids keeps an unlock left from an earlier run from making the
            // asserts pass.
            string id = "test_trade_" + Guid.NewGuid().ToString("N"), anyId = id + "_any";
            Achievement one = ReadBack<Achievement>(new Achievement { dataID = "t1", m_achievementID = id,
                m_notificationGroup = EVENT_GROUPS.UI_EVENT_GROUP, m_notificationID = EVENTS.TRADE_OPEN });
            // No event id: every event of its group reaches it.
            Achievement any = ReadBack<Achievement>(new Achievement { dataID = "t2", m_achievementID = anyId,
                m_notificationGroup = EVENT_GROUPS.UI_EVENT_GROUP, m_notificationID = null });
            // Activation starts listening. The finally block deactivates both so they stop
            // receiving later events.
            one.Activate();
            any.Activate();
            try
            {
                // The event id is right but the group is wrong, so neither achievement may unlock.
                MessageSystem.Notify(EVENT_GROUPS.BATTLE_EVENT_GROUP, EVENTS.TRADE_OPEN);
                Assert.False(Unlocked(id) || Unlocked(anyId));

                // The group is right but the event is wrong, so only the achievement with no event
                // id unlocks.
                MessageSystem.Notify(EVENT_GROUPS.UI_EVENT_GROUP, EVENTS.TRADE_CLOSE);
                Assert.False(Unlocked(id));
                Assert.True(Unlocked(anyId));

                MessageSystem.Notify(EVENT_GROUPS.UI_EVENT_GROUP, EVENTS.TRADE_OPEN);
                Assert.True(Unlocked(id));
            }
            finally
            {
                one.Deactivate();
                any.Deactivate();
            }
        }

        [Fact]
        public void ScriptActionParsesLocationText_KeepsItsLocationWhenTextIsNoLocation()
        {
            // The initial value (5,-6) is what must survive text that does not parse as a
            // location.
            var action = ReadBack<SIntVec2FromSString>(new SIntVec2FromSString {
                input = new SStringProperty("test_location_text"), m_value = new SIntVector2(new IntVector2(5, -6)) });

            // One string has the wrong separator and the other has three parts; both must leave
            // the value untouched.
            foreach (string notLocation in new[] { "3;4", "3,4,5" })
            {
                ValuesStorage.Main.SetString("test_location_text", notLocation);
                action.Invoke();
                Assert.Equal(new IntVector2(5, -6), action.m_value.Value);
            }

            // A valid pair with a negative part replaces the value.
            ValuesStorage.Main.SetString("test_location_text", "12,-7");
            action.Invoke();
            Assert.Equal(new IntVector2(12, -7), action.m_value.Value);
        }

        [Fact]
        public void SpritePropertyLoadsTheSpriteOfItsCurrentPath()
        {
            var property = new SSpriteProperty(new SSPrite("Sprites/Marks/loot_icon"));
            Assert.NotNull(property.Sprite.sprite);
            property.Value = "Sprites/Marks/trade_icon";
            // Same requires the exact object that ResourcesLibrary returns for the new path, so
            // the property must resolve its sprite through that library.
            Assert.Same(Refugees.Common.ResourcesLibrary.LoadSprite("ResourcesLib", "Sprites/Marks/trade_icon"), property.Sprite.sprite);
        }

        [Fact]
        public void RandomLocationCommand_AvoidsLocationGivenAsText()
        {
            ValuesStorage mainStorage = ValuesStorage.Main;
            // The global storage and session are saved here because the test replaces both and
            // restores them in finally.
            GameSession mainSession = RefugeesGame.currentSession;
            var storage = new ValuesStorage();
            // The commands are registered on the new storage so that the {RANDOM_LOCATION:...}
            // text resolves there.
            ValuesStorageCommands.Init(storage);
            // From (4,4) at distance 2 the candidates are (2,2), (2,6), (6,2) and (6,6); two of them are on the map.
            var world = new World();
            world.map.tiles.Add(new TileInfo(new IntVector2(2, 6)) { type = TILE_TYPE.NORMAL });
            world.map.tiles.Add(new TileInfo(new IntVector2(6, 2)) { type = TILE_TYPE.NORMAL });
            ValuesStorage.Main = storage;
            RefugeesGame.currentSession = new GameSession { m_world = world };
            try
            {
                storage.SetIntVector2("test_start", new IntVector2(4, 4));
                // With (6,2) avoided, only (2,6) is left, and the 16 repeats keep a random pick
                // from passing by luck.
                storage.SetString("test_avoid", "6,2");
                for (int i = 0; i < 16; i++)
                    Assert.Equal("2,6", storage.GetIntVector2("{RANDOM_LOCATION:test_start,1,2,test_avoid}").ToString());

                storage.SetString("test_avoid2", "2,6");
                // The call runs on a task with a 5-second wait, so a command that loops forever
                // fails the test instead of hanging it.
                var allAvoided = Task.Run(() => storage.GetIntVector2("{RANDOM_LOCATION:test_start,1,2,test_avoid,test_avoid2}"));
                Assert.True(allAvoided.Wait(5000), "RANDOM_LOCATION never returned with every candidate avoided");
                // With every candidate avoided, the command is expected to give IntVector2.zero.
                Assert.Equal(IntVector2.zero, allAvoided.Result);
            }
            finally
            {
                ValuesStorage.Main = mainStorage;
                RefugeesGame.currentSession = mainSession;
            }
        }
    }
}
