/*
 * Deletes a pawn group. After checking the ID and finding the entity, it resets the group's
 * location to zero, destroys its world controller when a world manager exists, and deletes the
 * entity. An empty ID or a missing group is logged, and the action completes without any change.
 */
using FastSerialization;
using Refugees.Common.Types;
using Refugees.EditorAttributes;
using Refugees.Game.Controllers;
using Refugees.Game.Entities;
using Refugees.Util;

public class RemovePawnsGroup : HighwayAction
{
	public RemovePawnsGroup()
	{
	}

	/// <summary>
	/// Wraps a plain ID in a new property so code can build the action directly.
	/// </summary>
	public RemovePawnsGroup(string value)
	{
		this.targetGroupID = new SStringProperty();
		this.targetGroupID.Value = value;
	}

	[EditInEditor]
	public SStringProperty targetGroupID
	{
		get;
		set;
	}

	public override void Invoke()
	{
		base.Invoke();
		if (string.IsNullOrEmpty((string)this.targetGroupID))
		{
			RDEBUG.LOG("Target id was empty!", new object[0]);
			base.Done();
			return;
		}
		PawnsGroup instance = EntityManager.GetInstance<PawnsGroup>((string)this.targetGroupID);
		if (instance == null)
		{
			RDEBUG.LOG("Coudn't find group \"{0}\"", new object[]
			{
				this.targetGroupID
			});
			base.Done();
			return;
		}
		instance.woldLocation = (SIntVector2)IntVector2.zero;
		WorldPGManager instance2 = WorldPGManager.instance;
		// Without a world manager, only the entity is deleted.
		if (instance2 != null)
		{
			instance2.DestroyController(instance.InstanceID);
		}
		EntityManager.DeleteInstance(instance.InstanceID);
		base.Done();
	}

	public override void OnSerialize(SMAP map)
	{
		base.OnSerialize(map);
		map["targetGroupID"] = this.targetGroupID;
	}

	public override void OnDeserialize(SMAP map)
	{
		base.OnDeserialize(map);
		this.targetGroupID = (map["targetGroupID"] as SStringProperty);
	}
}
