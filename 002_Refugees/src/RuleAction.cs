/*
 * Turns named rules on or off through the game's rules manager, with actionType choosing the
 * direction, and then completes immediately. If no rules manager exists, it logs and completes
 * without changing anything.
 */
using FastSerialization;
using Refugees.EditorAttributes;
using Refugees.Game;
using Refugees.Util;


public class RuleAction : HighwayAction {
	    [EditInEditor]
	    public RulesActionType actionType { get; set; }
	    [EditInEditor]
	    public string[] targetRules { get; set; }

	    public RuleAction ()
	    {
	    }

	    public override void Invoke ()
	    {
		    base.Invoke();
		    RulesManager rules = RefugeesGame.GetRules();
		    if(rules == null)
		    {
				    RDEBUG.LOG("RulesManager is not instantiated!");
				    Done();
				    return;
		    }

		    // An actionType other than the two handled cases matches no case, and the action just
		    // completes.
		    switch(actionType)
		    {
				    case RulesActionType.activate:
				    for(int i = 0; i < targetRules.Length; i++)
				    {
						    rules.ActivateRule(targetRules[i]);
				    }
				    break;

				    case RulesActionType.deactvate:
				    for(int i = 0; i < targetRules.Length; i++)
				    {
						    rules.DeactivateRule(targetRules[i]);
				    }
				    break;
		    }
		    Done();
	    }

	    public override void OnSerialize (SMAP map)
	    {
		    base.OnSerialize(map);
		    // The enum is stored as its name string and read back with GetEnum, so saved data
		    // depends on member names rather than numeric values.
		    map.Strings["actionType"] = actionType.ToString();
		    map["targetRules"] = targetRules.ToFS_SerializationList();
	    }

	    public override void OnDeserialize (SMAP map)
	    {
		    base.OnDeserialize (map);
		    actionType = map.GetEnum<RulesActionType>("actionType");
		    targetRules = map.GetObjAs<FS_SerializationList<string>>("targetRules").ToArray();
	    }
    }
