/*
 * Compares two editor-set integer 2D vector properties using only the shared
 * SPropertyConditionBase logic.
 */
using Refugees.Common.Helpers;
using Refugees.Common.Types;
using Refugees.Conditions;
using Refugees.EditorAttributes;
using FastSerialization;

namespace Refugees.Game.Conditions
{
	public class CompareIntVector2Condition : SPropertyConditionBase<SIntVector2, IntVector2, SIntVector2, IntVector2> {}
}
