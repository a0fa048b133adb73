/*
 * Int variant of SetSPropertyToSProperty, copying m_b's value into m_a.
 */
using FastSerialization;

using Refugees.Common.Events;
using Refugees.Common.Types;
using Refugees.EditorAttributes;
using Refugees.Game.Entities;

public class SetSIntToSInt : SetSPropertyToSProperty <SIntProperty, int> {
}
