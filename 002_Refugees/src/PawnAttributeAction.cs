/*
 * Raises or lowers one attribute of a single pawn by amount: health, stress or hunger. The take
 * flag chooses the Take method over the Add one, and each change is wrapped in the matching
 * change-info object. The pawn is looked up by the ID held in groupID; if none is found, the
 * action logs it and completes without a change.
 */
using FastSerialization;
using Refugees.Common.Types;
using Refugees.EditorAttributes;
using Refugees.Game.Entities;
using Refugees.Util;

public class PawnAttributeAction : HighwayAction
{
	public enum TargetAttribute
	{
		health,
		stress,
		hunger
	}

	public PawnAttributeAction()
	{
	}

	[EditInEditor]
	public SStringProperty groupID
	{
		get;
		set;
	}

	[EditInEditor]
	public SIntProperty amount
	{
		get;
		set;
	}

	[EditInEditor]
	public PawnAttributeAction.TargetAttribute attribute
	{
		get;
		set;
	}

	[EditInEditor]
	public SBoolProperty take
	{
		get;
		set;
	}

	public override void Invoke()
	{
		base.Invoke();
		Pawn instance = EntityManager.GetInstance<Pawn>(this.groupID.Value);
		if (instance == null)
		{
			RDEBUG.LOG("Coudn't find pawn \"{0}\"", new object[]
			{
				this.groupID.Value
			});
			base.Done();
			return;
		}
		// An attribute value outside the three cases matches no branch, and the action completes
		// without a change.
		switch (this.attribute)
		{
		case PawnAttributeAction.TargetAttribute.health:
			// For example, attribute stress with take true and amount 10 calls TakeStress with a
			// StressChangeInfo built from 10.
			if ((bool)this.take)
			{
				instance.TakeHealth(new HealthChangeInfo(this.amount.Value));
			}
			else
			{
				instance.AddHealth(new HealthChangeInfo(this.amount.Value));
			}
			break;
		case PawnAttributeAction.TargetAttribute.stress:
			if ((bool)this.take)
			{
				instance.TakeStress(new StressChangeInfo(this.amount.Value));
			}
			else
			{
				instance.AddStress(new StressChangeInfo(this.amount.Value));
			}
			break;
		case PawnAttributeAction.TargetAttribute.hunger:
			if ((bool)this.take)
			{
				instance.TakeHunger(new HungerChangeInfo(this.amount.Value));
			}
			else
			{
				instance.AddHunger(new HungerChangeInfo(this.amount.Value));
			}
			break;
		}
		base.Done();
	}

	public override void OnSerialize(SMAP map)
	{
		base.OnSerialize(map);
		map["groupID"] = this.groupID;
		map["amount"] = this.amount;
		// The enum is stored by name, for example "hunger", and read back through
		// FS_Utility.GetEnum.
		map.Strings["attribute"] = this.attribute.ToString();
		map["take"] = this.take;
	}

	public override void OnDeserialize(SMAP map)
	{
		base.OnDeserialize(map);
		this.groupID = (map["groupID"] as SStringProperty);
		this.amount = (map["amount"] as SIntProperty);
		this.attribute = FS_Utility.GetEnum<PawnAttributeAction.TargetAttribute>(map, "attribute");
		this.take = (map["take"] as SBoolProperty);
	}
}
