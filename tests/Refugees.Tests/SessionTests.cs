/*
 * Drives a game session from the main menu through RefugeesGame: starting a new game, moving days
 * on with GAME_MOVE notifications, granting XP, killing the group, and saving and loading. NewGame
 * boots, asks for the default game, waits a second and answers the group selection window if one
 * is open. Tests then read state back through RefugeesGame, EntityManager, ValuesStorage,
 * TriggersManager and the HUD. Config reads a gameplay config value with a fallback, so the
 * expected numbers follow the config in use. Save files are written under
 * GameFixture.PersistentPath in a saves folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FastSerialization;
using FastSerialization.SM;
using Refugees.Common.Abstract;
using Refugees.Common.Events;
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
    /// A game session through RefugeesGame: a new game from the main menu, days and the survival rules, game over, and
    /// the save file (written, read back, refused).
    /// </summary>
    [FromMainMenu]
    public class SessionTests
    {
        /// <summary>Where the start trigger asks for the group (MakeGroupAction), takes the first five pawns offered.</summary>
        static void ChooseGroupIfAsked()
        {
            var window = UnityEngine.Object.FindObjectOfType<UICharacterSelection>();
            // When no selection window is open, nothing is done, so NewGame and the other callers
            // work either way.
            if (window == null) return;
            // Selects indexes 0 to 4, the five pawns the new game test expects in the group.
            for (int i = 0; i < 5; i++) window.selection.SelectPawn(i);
            window.continueButton.onClick.Invoke();
            EngineHost.Wait(0.5f);
        }

        static void NewGame()
        {
            GameFixture.Boot();
            RefugeesGame.SetDefaultGame();
            EngineHost.Wait(1f);
            ChooseGroupIfAsked();
        }

        static string SavePath(string name)
        {
            return Path.Combine(GameFixture.PersistentPath, "saves", name + ".sav");
        }

        static int Config(string key, int value)
        {
            // The fallback is passed by ref, and whatever GetInt leaves there is returned; for
            // example, Config("hungerRule_hungerLose", 1) starts from 1.
            CONFIG_LOADER.GAMEPLAY_CONFIG.GetInt(key, ref value);
            return value;
        }

        [Fact]
        public void NewGameFromTheMenu_RunsTheStartTrigger_PlayersGroupRulesAndHudAreUp()
        {
            GameFixture.Boot();
            // The save is deleted first, so SaveFileExist further down proves the new game wrote
            // one.
            RefugeesGame.DeleteSave();

            Program.Play("@click NewGame");
            // Waits up to 10 seconds for the world scene, then half a second more before answering
            // the selection window.
            GameFixture.WaitUntil(() => SceneManager.GetActiveScene().name == "World_0", 10f);
            EngineHost.Wait(0.5f);
            ChooseGroupIfAsked();
            EngineHost.Wait(0.5f);

            Assert.Equal("World_0", SceneManager.GetActiveScene().name);
            Assert.Equal(1, RefugeesGame.GetCurrentDay());
            PawnsGroup group = RefugeesGame.GetPlayerGroup();
            Assert.Equal("player_group", group.InstanceID);
            Assert.Equal(5, group.pawns.Count);
            Assert.True(group.tags.Contains(TAGS.PLAYER_TAG));
            Assert.True(WorldPGManager.instance.ControllerExist(group.InstanceID));
            RulesManager rules = RefugeesGame.GetRules();
            Assert.True(rules.GetRule<DaysRule>().IsActive() && rules.GetRule<HungerRule>().IsActive()
                && rules.GetRule<HealthRule>().IsActive() && rules.GetRule<GameOverRule>().IsActive());
            Assert.True(RefugeesGame.allowSave);
            Assert.True(RefugeesGame.SaveFileExist());

            PlayerHUD hud = PlayerHUD.instance;
            Assert.True(hud.isActiveAndEnabled);
            Assert.Same(group, hud.m_wpgController.Target);
            Assert.Equal("Day 1", hud.dayText.text);
            Assert.Equal(5, hud.pawnCards.Count(c => c.gameObject.activeSelf && c.associatedPawn != null));

            // Groups made from one template each have their own energy and currency.
            PawnsGroup first = EntityManager.Instantiate<PawnsGroup>("group_template");
            // The first group is changed and the second checked: (100, 10) means instances from
            // one template do not share these values.
            first.energy.SetValue(1);
            first.currency.SetValue(1);
            PawnsGroup second = EntityManager.Instantiate<PawnsGroup>("group_template");
            Assert.Equal((100, 10), (second.energy.value, second.currency.value));
        }

        [Fact]
        public void GameMovesMakeANewDay_AndHungerFalls()
        {
            NewGame();
            int day = RefugeesGame.GetCurrentDay();

            // DAY_MOVES_LENGTH moves make exactly one new day.
            for (int i = 0; i < CONSTANTS.DAY_MOVES_LENGTH; i++)
                MessageSystem.Notify(EVENT_GROUPS.WORLD_EVENT_GROUP, EVENTS.GAME_MOVE);

            Assert.Equal(day + 1, RefugeesGame.GetCurrentDay());
            // Pawns start at 100 hunger and lose one day's amount, e.g. 99 with the fallback of 1.
            int hunger = 100 - Config("hungerRule_hungerLose", 1);
            Assert.All(RefugeesGame.GetPlayerGroup().GetPawns(), p => Assert.Equal(hunger, (int)p.hunger));
        }

        [Fact]
        public void NewDayWithHungerAtZero_TakesHealthInstead()
        {
            NewGame();
            Pawn[] pawns = RefugeesGame.GetPlayerGroup().GetPawns();
            // With hunger already at 0, the new day is expected to take health (100 minus
            // healthLose) and leave hunger at 0, not below.
            foreach (Pawn p in pawns) p.hunger.value = 0;

            RefugeesGame.GetCurrentSession().NewDay();

            int health = 100 - Config("hungerRule_healthLose", 10);
            Assert.All(pawns, p => Assert.Equal(health, (int)p.health));
            Assert.All(pawns, p => Assert.Equal(0, (int)p.hunger));
        }

        /// <summary>
        /// Records event IDs in arrival order, so the assertion also checks their sequence.
        /// </summary>
        class Heard : IObserver<PawnsGroup, Properties>
        {
            public readonly List<EventID> events = new List<EventID>();
            public void OnNotify(PawnsGroup group, Properties properties, EventID ev) { events.Add(ev); }
        }

        [Fact]
        public void GivenXP_RaisesTheGroupsLevelAndTheDifficulty_SendingGainedXpAndALevelUpPerLevel()
        {
            NewGame();
            PawnsGroup group = RefugeesGame.GetPlayerGroup();
            int difficulty = DifficultyManager.CalculateDifficulty(group);
            var heard = new Heard();
            group.listeners.AddObserver(heard);

            // Exactly the XP of level 2; one GAINED_XP followed by two LEVELUP events means one
            // per level gained, from level 0 up to 2.
            ActionsHighway.PushAction(new GiveGroupXP { xp = PawnGroupLevels.LevelToXP(2), targetGroup = group.InstanceID });
            EngineHost.Wait(0.2f);

            Assert.Equal(2, group.level);
            Assert.True(DifficultyManager.CalculateDifficulty(group) > difficulty);
            Assert.Equal(new[] { EVENTS.GAINED_XP, EVENTS.LEVELUP, EVENTS.LEVELUP }, heard.events);
        }

        [Fact]
        public void LevelCurve_AddsEachLevelsGapToThePreviousLevel()
        {
            // Gaps grow level by level: 100, then plus 117 is 217, then plus 136 is 353.
            Assert.Equal(new[] { 100, 217, 353 }, new[] { 1, 2, 3 }.Select(PawnGroupLevels.LevelToXP));
        }

        [Fact]
        public void DeadGroup_EndsTheGame_DeletesTheSaveAndReturnsToTheMainMenu()
        {
            NewGame();
            Assert.True(RefugeesGame.SaveFileExist());
            // 1000 damage is far past the 100 maximum, so every pawn dies.
            foreach (Pawn p in RefugeesGame.GetPlayerGroup().GetPawns()) p.TakeHealth(new HealthChangeInfo(1000));

            // A move lets the rules see the dead group.
            MessageSystem.Notify(EVENT_GROUPS.WORLD_EVENT_GROUP, EVENTS.GAME_MOVE);
            GameFixture.WaitUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 2f);
            // If the menu has not come back within 2 seconds, Alpha1 is pressed and 5 more seconds
            // are allowed.
            if (SceneManager.GetActiveScene().name != "MainMenu") EngineHost.PressKey(KeyCode.Alpha1);
            GameFixture.WaitUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 5f);

            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            Assert.False(RefugeesGame.SaveFileExist());
            Assert.False(RefugeesGame.allowSave);
            Assert.Empty(RefugeesGame.GetPlayerGroup().pawns);
        }

        [Fact]
        public void SaveThenLoad_BringsBackTheSameSession()
        {
            NewGame();
            // Day 2 and the values below are saved; the later changes (another day, hunger 1) must
            // be undone by the load.
            RefugeesGame.GetCurrentSession().NewDay();
            PawnsGroup group = RefugeesGame.GetPlayerGroup();
            group.GetPawn(1).hunger.value = 42;
            group.currency.value = 77;
            ValuesStorage.Main.SetInt("session_test", 7);
            // Counts taken before the load must match after it, so loading does not leave
            // duplicate items or pawns.
            int items = EntityManager.GetAllInstance<Item>().Count, pawns = EntityManager.GetAllInstance<Pawn>().Count;
            string path = SavePath("roundtrip");
            Assert.True(RefugeesGame.SaveGame(RefugeesGame.GetCurrentSession(), path));

            RefugeesGame.GetCurrentSession().NewDay();
            group.GetPawn(1).hunger.value = 1;
            Assert.True(RefugeesGame.LoadGame(path));
            EngineHost.Wait(1f);

            Assert.Equal("World_0", SceneManager.GetActiveScene().name);
            Assert.Equal(2, RefugeesGame.GetCurrentDay());
            PawnsGroup loaded = RefugeesGame.GetPlayerGroup();
            // The load builds new group objects, matched to the old ones by instance ID.
            Assert.NotSame(group, loaded);
            Assert.Equal("player_group", loaded.InstanceID);
            Assert.Equal(group.GetPawns().Select(p => p.InstanceID), loaded.GetPawns().Select(p => p.InstanceID));
            Assert.Equal(42, (int)loaded.GetPawn(1).hunger);
            Assert.Equal(77, loaded.currency.value);
            Assert.Equal(group.inventory.GetAllItems().Select(i => i.InstanceID), loaded.inventory.GetAllItems().Select(i => i.InstanceID));
            Assert.Equal(items, EntityManager.GetAllInstance<Item>().Count);
            Assert.Equal(pawns, EntityManager.GetAllInstance<Pawn>().Count);
            Assert.Equal(7, ValuesStorage.Main.GetInt("session_test"));
            // The start trigger must not be restored, and new_day must come back with its invoke
            // command.
            Assert.DoesNotContain(TriggersManager.GetAllTriggers(), t => t.dataID == "start");
            Assert.NotNull(TriggersManager.GetAllTriggers().Single(t => t.dataID == "new_day").events[0].invokeCmd);
            Assert.True(RefugeesGame.GetRules().GetRule<HungerRule>().IsActive());
            Assert.True(WorldPGManager.instance.ControllerExist("player_group"));
        }

        [Fact]
        public void IsSaveFileValid_RefusesMissingBrokenAndGrouplessFiles()
        {
            GameFixture.Boot();
            string broken = SavePath("broken"), groupless = SavePath("groupless");
            // A child map that is never closed, holding an int with no value.
            File.WriteAllText(broken, "#map m_world Refugees.Game.World\r\n#i x");
            GameSession session = GameSession.New();
            // A well-formed session with empty arrays and no groups, which is still refused.
            session.m_items = new Item[0];
            session.m_pawns = new Pawn[0];
            session.m_groups = new PawnsGroup[0];
            session.m_triggers = new Trigger[0];
            using (FileStream fs = File.Create(groupless)) new SM_Serializer(FS_Utility.ToMap(session), fs).Write();

            // A path that was never written.
            Assert.False(RefugeesGame.IsSaveFileValid(SavePath("missing")));
            Assert.False(RefugeesGame.IsSaveFileValid(broken));
            Assert.False(RefugeesGame.IsSaveFileValid(groupless));
        }

        [Fact]
        public void LoadGame_OfABrokenFile_StartsANewGame()
        {
            NewGame();
            RefugeesGame.GetCurrentSession().NewDay();
            string broken = SavePath("broken_load");
            // A player map whose pawnsGroup entry is "x".
            File.WriteAllText(broken, "#map m_player Refugees.Game.Player\r\n#map pawnsGroup x\r\n");

            Assert.False(RefugeesGame.LoadGame(broken));
            EngineHost.Wait(1f);
            ChooseGroupIfAsked();

            // Day 1 although day 2 was reached before, so a fresh game replaced the session.
            Assert.Equal(1, RefugeesGame.GetCurrentDay());
            Assert.Equal("player_group", RefugeesGame.GetPlayerGroup().InstanceID);
        }
    }
}
