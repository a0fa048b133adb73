/*
 * IntVector2 variant of SetSPropertyValue; Invoke refreshes the vector property and finishes.
 */
using FastSerialization;

using Refugees.Common.Events;
using Refugees.Common.Types;
using Refugees.EditorAttributes;
using Refugees.Game.Entities;

public class SetSIntVector2 : SetSPropertyValue <SIntVector2> {
}
