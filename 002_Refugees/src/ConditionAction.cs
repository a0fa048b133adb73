/*
 * Story action that branches. It evaluates its conditions and schedules either trueActions or
 * falseActions to run right after itself, then finishes. With or false, every condition must hold;
 * with or true, one is enough. The chosen actions go to the front of the parent trigger's queue
 * when there is one; otherwise they are chained into the highway system after this action.
 */
using Refugees.Conditions;
using Refugees.EditorAttributes;
using FastSerialization;

public class ConditionAction : HighwayAction
{
	public ConditionAction()
	{
		
	}

	public ConditionAction(Condition[] conditions, HighwayAction[] trueActions, HighwayAction[] falseActions)
	{
		this.conditions = conditions;
		this.trueActions = trueActions;
		this.falseActions = falseActions;
	}

	[EditInEditor]
	public Condition[] conditions { get; set; }

	[EditInEditor]
	public bool or { get; set; }

	[EditInEditor]
	public HighwayAction[] trueActions { get; set; }

	[EditInEditor]
	public HighwayAction[] falseActions { get; set; }

	public override void Invoke()
	{
		base.Invoke();

		if (conditions != null)
		{
			bool isTrue = true;
			// AND mode calls IsTrue on every condition, even after one fails, while OR mode stops
			// at the first true one. An empty array gives true in AND mode and false in OR mode.
			if (!or)
			{
				for (int i = 0; i < conditions.Length; i++)
				{
					bool iCondition = conditions[i].IsTrue();
					if(!iCondition)
					{
						isTrue = false;
					}
				}
			}
			else
			{
				isTrue = false;
				for (int i = 0; i < conditions.Length; i++)
				{
					if(conditions[i].IsTrue())
					{
						isTrue = true;
						break;
					}
				}
			}

			if (isTrue && !trueActions.IsEmpty())
			{
				if (_parentTrigger != null)
				{
					// Walking backwards while inserting at index 0 keeps array order. For A, B, C
					// it inserts C, then B before it, then A, so the queue starts with A, B, C.
					for (int i = trueActions.Length - 1; i >= 0; i--)
					{
						if (_parentTrigger != null) 
						{
							trueActions[i]._parentTrigger = _parentTrigger;
							_parentTrigger.actionsQueue.Insert(0, trueActions[i]);
						}
					}
				}
				else
				{
					trueActions[0]._parentTrigger = _parentTrigger;
					// The first action goes right after this one, and each later action is
					// inserted after the one before it, so the chain keeps array order.
					_system.insertNext(trueActions[0], null);
					for (int i = 1; i < trueActions.Length; i++) 
					{
						trueActions[i]._parentTrigger = _parentTrigger;
						_system.insert(trueActions[i - 1], trueActions[i], null);
					}
				}
			}
			else if(!isTrue && !falseActions.IsEmpty())
			{
				if (_parentTrigger != null) 
				{
					for (int i = falseActions.Length - 1; i >= 0; i--) 
					{
						falseActions[i]._parentTrigger = _parentTrigger;
						if (_parentTrigger != null)
						{
							_parentTrigger.actionsQueue.Insert(0, falseActions[i]);
						}
						
					}
				} else 
				{
					falseActions[0]._parentTrigger = _parentTrigger;
					_system.insertNext(falseActions[0], null);
					for (int i = 1; i < falseActions.Length; i++) 
					{
						falseActions[i]._parentTrigger = _parentTrigger;
						_system.insert(falseActions[i - 1], falseActions[i], null);
					}
				}
			}
		}
		Done();
	}

	public override void OnSerialize(FastSerialization.SMAP map)
	{
		base.OnSerialize(map);
		map["conditions"] = FS_Utility.ToFS_SerializationList(conditions);
		map.Bools["or"] = or;
		map["trueActions"] = FS_Utility.ToFS_SerializationList(trueActions);
		map["falseActions"] = FS_Utility.ToFS_SerializationList(falseActions);
	}

	public override void OnDeserialize(FastSerialization.SMAP map)
	{
		base.OnDeserialize(map);
		conditions = (Condition[])FS_Utility.GetObjAs<FS_SerializationList<Condition>>(map, "conditions");
		or = map.Bools["or"];
		trueActions = (HighwayAction[])FS_Utility.GetObjAs<FS_SerializationList<HighwayAction>>(map, "trueActions");
		falseActions = (HighwayAction[])FS_Utility.GetObjAs<FS_SerializationList<HighwayAction>>(map, "falseActions");
	}
}
