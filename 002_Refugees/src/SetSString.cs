/*
 * String variant of SetSPropertyValue; Invoke refreshes the string property and finishes.
 */
using FastSerialization;

using Refugees.Common.Events;
using Refugees.Common.Types;
using Refugees.EditorAttributes;
using Refugees.Game.Entities;

public class SetSString : SetSPropertyValue <SStringProperty> {
}
