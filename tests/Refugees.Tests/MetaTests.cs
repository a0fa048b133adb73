/*
 * Drives meta progress through the console commands of Program.Play and checks where each lands:
 * the Steam achievement state, the ValuesStorage counters, and the characters file under the test
 * run's persistent folder.
 */
using System.Collections.Generic;
using System.IO;
using Refugees.Host;
using Refugees.Util;
using Xunit;

namespace Refugees.Tests
{
    /// <summary>Achievements, statistics and pawn unlocks, driven through the console like a player would.</summary>
    [FromMainMenu]
    public class MetaTests
    {
        public MetaTests()
        {
            GameFixture.Boot();
        }

        [Fact]
        public void AchievementUnlocksWhenItsEventHappens()
        {
            // A battle won earlier in this run may have unlocked it already: then it stays unlocked.
            Steamworks.SteamUserStats.GetAchievement("first_victory", out bool before);
            var log = new List<string>();
            // The print listener catches the debug lines written while the event is handled and is
            // removed right after.
            RDEBUG.AddPrintListener(log.Add);
            Program.Play("notify 0 win_battle");
            RDEBUG.RemovePrintListener(log.Add);

            Assert.True(Steamworks.SteamUserStats.GetAchievement("first_victory", out bool achieved) && achieved);
            if (!before) Assert.Contains(log, line => line.Contains("Achievement unlocked - 'first_victory'"));
        }

        [Fact]
        public void HealCounterCountsHeals()
        {
            int before = ValuesStorage.Main.GetInt("HEAL_COUNT_ID");
            // One heal event must add exactly one to the counter, whatever value it held before.
            Program.Play("notify 0 heal");

            Assert.Equal(before + 1, ValuesStorage.Main.GetInt("HEAL_COUNT_ID"));
        }

        [Fact]
        public void UnlockedPawnIsReadBackAtTheNextStart()
        {
            Program.Play("unlock_pawn Victor");
            Assert.True(File.Exists(Path.Combine(GameFixture.PersistentPath, "characters")));

            // The in-memory set is cleared first, so the unlock has to come back from the file
            // rather than from memory.
            PawnUnlockersManager.unlockedCharacters.Clear();
            Assert.False(PawnUnlockersManager.IsPawnUnlocked("Victor"));
            PawnUnlockersManager.Load();
            Assert.True(PawnUnlockersManager.IsPawnUnlocked("Victor"));
        }
    }
}
