/*
 * Wraps parameterless methods as an action that runs them all and completes at once, and lets such
 * actions be built from a method and combined.
 */
using FastSerialization;
using Refugees.EditorAttributes;

/// <summary>
/// Pushes one or multiple void parameterless actions
/// </summary>
[NonReflectable]
public class PushVoidAction : HighwayAction
{
    public delegate void PUSH_VOID_ACTION();

    private PUSH_VOID_ACTION action;

    public PushVoidAction(PUSH_VOID_ACTION method)
    {
        this.action = method;
    }

    public override void Invoke()
    {
        base.Invoke();
        // The null check lets an action with every method removed still complete.
        this.action?.Invoke();
        this.Done();
    }

    public static implicit operator PushVoidAction(PUSH_VOID_ACTION action)
    {
        return new PushVoidAction(action);
    }

    /// <summary>
    /// Combines b's methods into a's delegate and returns a itself, so a is changed and b is left
    /// as it was.
    /// </summary>
    public static PushVoidAction operator +(PushVoidAction a, PushVoidAction b)
    {
        a.action += b.action;
        return a;
    }

    public static PushVoidAction operator -(PushVoidAction a, PushVoidAction b)
    {
        a.action -= b.action;
        return a;
    }
}
