using Refugees.Game.Entities;

namespace Refugees.Common.Events
{
    /// <summary>
    /// Effects on a pawn that may adjust a change before it is applied. Nothing in the game puts
    /// an effect on the stack, so applying leaves the change as it is.
    /// </summary>
    public class EffectStack
    {
        public EffectStack()
        { }

        public void ApplyEffect<T>(EventID ev, Pawn pawn, T info)
        { }
    }
}
