using Refugees.Common.Types;

namespace Refugees.Game.Entities
{
    /// <summary>
    /// A change of a pawn's health; effects and perks may adjust amount before it is applied.
    /// amount is not clamped.
    /// </summary>
    public struct HealthChangeInfo
    {
        public IntAttribute amount;

        public HealthChangeInfo(int amount)
        {
            this.amount = new IntAttribute(int.MinValue, int.MaxValue, amount);
        }
    }
}
