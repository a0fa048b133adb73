using System;
using System.IO;
using Refugees.Host;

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
    }
}
