using Refugees.Common.Types;

namespace Refugees.Game.Entities
{
    /// <summary>
    /// A change of a pawn's hunger; effects and perks may adjust amount before it is applied.
    /// amount is not clamped.
    /// </summary>
    public struct HungerChangeInfo
    {
        public IntAttribute amount;

        public HungerChangeInfo(int amount)
        {
            this.amount = new IntAttribute(int.MinValue, int.MaxValue, amount);
        }
    }
}
