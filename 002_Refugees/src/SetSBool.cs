/*
 * Bool variant of SetSPropertyValue; Invoke refreshes the bool property and finishes.
 */
using FastSerialization;

using Refugees.Common.Events;
using Refugees.Common.Types;
using Refugees.EditorAttributes;
using Refugees.Game.Entities;

public class SetSBool : SetSPropertyValue <SBoolProperty> {
}
