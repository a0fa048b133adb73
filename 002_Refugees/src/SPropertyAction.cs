/*
 * Abstract base for actions tied to an SProperty type that has a parameterless constructor.
 */
using FastSerialization;

using Refugees.Common.Events;
using Refugees.Common.Types;
using Refugees.EditorAttributes;
using Refugees.Game.Entities;

public abstract class SPropertyAction <T> : HighwayAction
    where T : SProperty, new() {

}
