/*
 * Compares two editor-set bool properties using only the shared SPropertyConditionBase logic.
 */
using Refugees.Common.Helpers;
using Refugees.Common.Types;
using Refugees.Conditions;
using Refugees.EditorAttributes;
using FastSerialization;

namespace Refugees.Game.Conditions
{
	public class CompareSBoolCondition : SPropertyConditionBase<SBoolProperty, bool, SBoolProperty, bool> {}
}
