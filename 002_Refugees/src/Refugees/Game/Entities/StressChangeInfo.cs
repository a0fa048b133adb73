using Refugees.Common.Types;

namespace Refugees.Game.Entities
{
    /// <summary>
    /// A change of a pawn's stress; effects and perks may adjust amount before it is applied.
    /// amount is not clamped.
    /// </summary>
    public struct StressChangeInfo
    {
        public IntAttribute amount;

        public StressChangeInfo(int amount)
        {
            this.amount = new IntAttribute(int.MinValue, int.MaxValue, amount);
        }
    }
}
