using System;
using System.IO;
using System.Reflection;
using Refugees.Game;
using Refugees.Game.Entities;
using Refugees.Game.UI;
using Refugees.Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit.Sdk;

namespace Refugees.Tests
{
    /// <summary>
    /// Boots the game once per test run through the host's own start, with a fresh persistent folder
    /// (the engine, like the game, is one process with static state).
    /// </summary>
    public static class GameFixture
    {
        static bool s_booted;

        public static string PersistentPath { get; private set; }

        public static void Boot()
        {
            if (s_booted) return;
            s_booted = true;
            PersistentPath = Path.Combine(Path.GetTempPath(), "refugees_tests_" + Guid.NewGuid().ToString("N"));
            Program.Boot(PersistentPath);
        }

        public static void WaitUntil(Func<bool> done, float seconds)
        {
            for (float t = 0; t < seconds && !done(); t += 0.1f) EngineHost.Wait(0.1f);
        }

        /// <summary>A new game: the start trigger's group selection takes the first five pawns that it can.</summary>
        public static PawnsGroup StartGame()
        {
            Boot();
            RefugeesGame.SetDefaultGame();
            WaitUntil(() => UnityEngine.Object.FindObjectOfType<UICharacterSelection>() != null, 5f);
            UICharacterSelection window = UnityEngine.Object.FindObjectOfType<UICharacterSelection>();
            foreach (SelectablePawn pawn in window.GetComponentsInChildren<SelectablePawn>())
            {
                if (window.selection.PawnsSelected() == 5) break;
                pawn.onPointerUp(pawn);
                Program.Play("@click Toggle");
            }
            Program.Play("@click Continue");
            WaitUntil(() => RefugeesGame.GetPlayerGroup() != null && ActionsHighway.IsEmpty(), 10f);
            return RefugeesGame.GetPlayerGroup();
        }

        /// <summary>Brings a booted game back to where the host's start leaves it: the main menu, no game, nothing queued.</summary>
        public static void BackToMainMenu()
        {
            if (!s_booted) return;
            RefugeesGame.Reset();
            ActionsHighway.UnlockQueue();
            Time.timeScale = 1f;
            SceneManager.LoadScene("MainMenu");
            EngineHost.Wait(0.5f);
            for (int i = 0; i < 100 && !ActionsHighway.IsEmpty(); i++) EngineHost.Wait(0.1f);
        }
    }

    /// <summary>Each test of the class starts from the main menu, whatever the test before it left.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class FromMainMenuAttribute : BeforeAfterTestAttribute
    {
        public override void Before(MethodInfo methodUnderTest) { GameFixture.BackToMainMenu(); }
    }
}
