/*
 * True when the main values storage reports the "on_quest" bool as set.
 */
using Refugees.Conditions;

namespace Refugees.Game.Conditions
{
	public class IsOnQuestCondition : Condition
	{
		public override bool IsTrue()
		{
			return ValuesStorage.Main.GetBool("on_quest");
		}
	}
}
