using System;
using System.IO;
using System.Text.RegularExpressions;
using Refugees.Common.Types;
using Refugees.Game.Entities;
using Refugees.Host;
using UnityEngine;
using Xunit;

namespace Refugees.Tests
{
    /// <summary>The host's start and its console lines, through the game's own debug console.</summary>
    [FromMainMenu]
    public class HostTests
    {
        /// <summary>What the host prints for one line of input, and only for it.</summary>
        static string Play(string line)
        {
            GameFixture.Boot();
            // What earlier tests left in the log is printed first, so that the output is this line's alone.
            Program.Play(string.Empty);
            TextWriter saved = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try { Program.Play(line); }
            finally { Console.SetOut(saved); }
            return output.ToString();
        }

        [Fact]
        public void HelpPrintsTheGamesHelpTextOnce()
        {
            string output = Play("help");

            Assert.Contains("user: \"help\"", output);
            Assert.Contains("COMMANDS", output);
            Assert.Single(Regex.Matches(output, "help - to print this text"));
        }

        [Fact]
        public void UnknownCommandIsOnlyEchoed()
        {
            string output = Play("nosuchcmd");

            Assert.Contains("user: \"nosuchcmd\"", output);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void CtrlF12SpeedsTheGameUpByTheConsolesStep()
        {
            string output = Play("@key LeftControl+F12");

            Assert.Contains("TimeScale = 1.25", output);
            Assert.Equal(1.25f, Time.timeScale);
        }

        [Fact]
        public void ReturnPressesTheMainMenuButtonThatTheArrowKeysSelected()
        {
            GameFixture.Boot();
            EngineHost.Wait(5f);   // the logos and the fade-in of the main menu
            Program.Play("@key DownArrow");
            Program.Play("@key DownArrow");
            Program.Play("@key Return");

            Assert.True(UnityEngine.Object.FindObjectOfType<MainMenuScene>().settingsMenu.gameObject.activeSelf);
            Program.Play("@click SettingsMenu/Back");
        }

        [Fact]
        public void RightClickOnAnItemOpensItsMenuWhoseThrowAwayRemovesIt()
        {
            PawnsGroup group = GameFixture.StartGame();
            int items = group.inventory.GetAllItems().Length;

            Program.Play("@click InventoryButton");
            Program.Play("@rclick GroupGrid/item_0x0");
            Program.Play("@click Throw away");

            Assert.Equal(items - 1, group.inventory.GetAllItems().Length);
            Program.Play("@click PlayerInventories(Clone)/Hide");
        }

        [Fact]
        public void RightClickDropsAPickedUpItem_TheNextClicksMoveItAgain()
        {
            PawnsGroup group = GameFixture.StartGame();
            Item first = group.inventory.GetAllItems()[0];

            Program.Play("@click InventoryButton");
            Program.Play("@click GroupGrid/item_0x0");
            Program.Play("@rclick GroupGrid/item_0x0");
            Program.Play("@click GroupGrid/item_0x0");
            Program.Play("@click GroupGrid/item_9x2");

            Assert.Equal(new IntVector2(9, 2), first.inventoryLocation);
            Program.Play("@click PlayerInventories(Clone)/Hide");
        }
    }
}
