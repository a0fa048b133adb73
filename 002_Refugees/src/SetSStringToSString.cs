/*
 * String variant of SetSPropertyToSProperty, copying m_b's text into m_a.
 */
using FastSerialization;

using Refugees.Common.Events;
using Refugees.Common.Types;
using Refugees.EditorAttributes;
using Refugees.Game.Entities;

public class SetSStringToSString : SetSPropertyToSProperty <SStringProperty,
    string> {
}
