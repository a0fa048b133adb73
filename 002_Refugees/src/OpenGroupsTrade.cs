/*
 * Opens trading with a pawn group by queuing an OpenTrade on that group's inventory as the very
 * next action and then completing. The group is taken from the group ID. If no ID is set and no
 * group is cached, a random group is generated from the player's group and its ID is written back
 * into group. The resolved group is cached in pawnsGroup, so a later Invoke reuses it.
 */
using FastSerialization;
using Refugees.Common.Types;
using Refugees.EditorAttributes;
using Refugees.Entities;
using Refugees.Game.Entities;
using Refugees.Util;
using System;

public class OpenGroupsTrade : HighwayAction
{
	private PawnsGroup pawnsGroup;

	public OpenGroupsTrade()
	{
	}

	[EditInEditor]
	public SStringProperty group
	{
		get;
		set;
	}

	public override void Invoke()
	{
		base.Invoke();
		string text = this.group.Value;
		if (this.pawnsGroup == null && string.IsNullOrEmpty(text))
		{
			// The generation settings fix difficulty at 30, draw the amount through
			// Random.Range(3, 5) and use an empty Tag.
			this.pawnsGroup = PawnGroupGenerator.GeneratePawnGroup(Refugees.Game.RefugeesGame.GetPlayerGroup(), new PawnGroupGenerator.PawnsGroupGeneratorSettings
			{
				difficulty = 30,
				amount = Refugees.Common.Random.Range(3, 5),
				groupType = new Tag()
			}, IntVector2.zero);
			text = this.pawnsGroup.InstanceID;
			// Writing the ID back keeps the generated group's identity when the action is
			// serialized.
			this.group.Value = text;
		}
		RDEBUG.ASSERT(string.IsNullOrEmpty(this.group.Value), "OpenGroupsTrade: target group id is empty or null! action: '{0}' parent: '{1}'", new object[]
		{
			this.internalName,
			this._parentTrigger != null ? this._parentTrigger.dataID : "null"
		});
		if (this.pawnsGroup == null)
		{
			this.pawnsGroup = EntityManager.GetInstance<PawnsGroup>(this.group.Value);
		}
		RDEBUG.ASSERT(this.pawnsGroup == null, "Target pawns doesn't exists!!!", new object[]
		{
			this.group.Value
		});
		OpenTrade openTrade = new OpenTrade
		{
			inventory = this.pawnsGroup.inventory
		};
		if (this._parentTrigger != null)
		{
			// Putting the trade at index 0 of the parent trigger's queue, or using insertNext on
			// the highway, makes it run right after this action.
			this._parentTrigger.actionsQueue.Insert(0, openTrade);
		}
		else
		{
			this._system.insertNext(openTrade, null);
		}
		base.Done();
	}

	public override void OnSerialize(SMAP map)
	{
		base.OnSerialize(map);
		map["group"] = this.group;
	}

	public override void OnDeserialize(SMAP map)
	{
		base.OnDeserialize(map);
		this.group = (map["group"] as SStringProperty);
	}
}
