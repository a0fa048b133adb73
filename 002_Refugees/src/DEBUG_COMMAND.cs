/*
 * Keeps one shared registry of named console commands: New wraps a delegate under its key, and
 * Invoke passes the arguments unchanged to that delegate.
 */
using System.Collections.Generic;

public delegate void DEBUG_ACTION(params string[] args);

public sealed class DEBUG_COMMAND
{
    private DEBUG_ACTION action;

    private DEBUG_COMMAND(DEBUG_ACTION action)
    {
        this.action = action;
    }

    public static Dictionary<string, DEBUG_COMMAND> AllCommands { get; private set; }

    static DEBUG_COMMAND()
    {
        AllCommands = new Dictionary<string, DEBUG_COMMAND>();
    }

    public static DEBUG_COMMAND New(string key, DEBUG_ACTION action)
    {
        DEBUG_COMMAND dc = new DEBUG_COMMAND(action);
        // A duplicate key makes Add throw ArgumentException, so each key can be registered only
        // once.
        AllCommands.Add(key, dc);
        return dc;
    }

    public void Invoke(params string[] args)
    {
        action.Invoke(args);
    }
}
