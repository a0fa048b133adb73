/*
 * Places a pawn group at a new location instantly. It writes the location into the group entity,
 * lets an existing world controller refresh its current position and start tile, then sends the
 * map-update event and completes. A group that cannot be found makes the action complete without
 * any change.
 */
using FastSerialization;
using Refugees.Common.Types;
using Refugees.EditorAttributes;
using Refugees.Game;
using Refugees.Game.Controllers;
using Refugees.Game.Entities;

public class MovePawnsGroupInstant : HighwayAction
{
	public MovePawnsGroupInstant(SStringProperty targetGroup, SIntVector2 targetLocation)
	{
		this.targetGroup = targetGroup;
		this.targetLocation = targetLocation;
	}

	/// <summary>
	/// The parameterless form starts with an empty group ID and location zero, so both fields are
	/// non-null before editing or deserialization.
	/// </summary>
	public MovePawnsGroupInstant() : this(new SStringProperty(), (SIntVector2)IntVector2.zero)
	{
	}

	[EditInEditor]
	public SStringProperty targetGroup
	{
		get;
		set;
	}

	[EditInEditor]
	public SIntVector2 targetLocation
	{
		get;
		set;
	}

	public override void Invoke()
	{
		PawnsGroup instance = EntityManager.GetInstance<PawnsGroup>((string)this.targetGroup);
		if (instance == null)
		{
			base.Done();
			return;
		}
		instance.woldLocation.Value = this.targetLocation.Value;
		WorldPGManager instance2 = WorldPGManager.instance;
		// The controller is only refreshed when one exists for this group; otherwise the move
		// lives in the entity data alone.
		if (instance2 != null && instance2.ControllerExist(instance.InstanceID))
		{
			WPGController controller = instance2.GetController((string)this.targetGroup);
			controller.groupComponent.UpdateCurrentPosition();
			controller.groupComponent.ResetStartTile();
		}
		// The map update is sent whether or not a controller was refreshed.
		MessageSystem.Notify(EVENT_GROUPS.WORLD_EVENT_GROUP, EVENTS.MAP_UPDATE);
		base.Done();
	}

	public override void OnSerialize(SMAP map)
	{
		base.OnSerialize(map);
		map["targetGroup"] = this.targetGroup;
		map["targetLocation"] = this.targetLocation;
	}

	public override void OnDeserialize(SMAP map)
	{
		base.OnDeserialize(map);
		this.targetGroup = (map["targetGroup"] as SStringProperty);
		this.targetLocation = (map["targetLocation"] as SIntVector2);
	}
}
