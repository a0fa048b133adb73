/*
 * Repeats inloopAction while loopCondition holds. Each time the condition is true, it queues the
 * body and then itself again ahead of the remaining actions, then completes, so the body runs next
 * and the condition is checked again afterwards. A null condition or a false result simply
 * completes and ends the loop.
 */
using FastSerialization;
using Refugees.Conditions;
using Refugees.EditorAttributes;

public class LoopAction : HighwayAction
{
	public LoopAction()
	{
	}

	[EditInEditor]
	public Condition loopCondition
	{
		get;
		set;
	}

	[EditInEditor]
	public HighwayAction inloopAction
	{
		get;
		set;
	}

	public override void Invoke()
	{
		base.Invoke();
		if (this.loopCondition == null)
		{
			base.Done();
			return;
		}
		if (this.loopCondition.IsTrue())
		{
			if (this._parentTrigger != null)
			{
				// Both items are inserted at index 0, so the second insert lands in front: the
				// queue becomes body, this loop, then the rest of the actions.
				this._parentTrigger.actionsQueue.Insert(0, this);
				this._parentTrigger.actionsQueue.Insert(0, this.inloopAction);
			}
			else
			{
				this._system.insertNext(this.inloopAction, null);
				this._system.insert(this.inloopAction, this, null);
			}
			base.Done();
		}
		else
		{
			base.Done();
		}
	}

	public override void OnSerialize(SMAP map)
	{
		base.OnSerialize(map);
		map["loopCondition"] = (this.loopCondition as IFSSerializable);
		map["inloopAction"] = (this.inloopAction as IFSSerializable);
	}

	public override void OnDeserialize(SMAP map)
	{
		base.OnDeserialize(map);
		this.loopCondition = (map["loopCondition"] as Condition);
		this.inloopAction = (map["inloopAction"] as HighwayAction);
	}
}
