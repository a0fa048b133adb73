/*
 * Sets the active flag of the event point at a map location through the WorldPointsRule, and
 * completes whether or not that rule exists.
 */
using FastSerialization;
using Refugees.Common.Types;
using Refugees.EditorAttributes;
using Refugees.Game;
using Refugees.Util;


public class SetEventPointActive : HighwayAction {
		[EditInEditor]
		public SIntVector2 location { get; set; }

		[EditInEditor]
		public SBoolProperty active { get; set;}
	    public SetEventPointActive ()
	    {
	    }

	    public override void Invoke ()
	    {
		    base.Invoke();
		    RulesManager rules = RefugeesGame.GetRules();
		    // Nothing changes when there is no rules manager or the WorldPointsRule is not among
		    // its rules. The action still completes.
		    if(rules != null && rules.ContainsRule(typeof(WorldPointsRule)))
		    {
				    WorldPointsRule wpr = rules.GetRule<WorldPointsRule>();
				    EventPoint point = wpr.GetPointAt(location);
						point.active = active;
			    }
		    Done();
	    }

	    public override void OnSerialize (SMAP map)
	    {
		    base.OnSerialize (map);
		    map["location"] = location;
		    map["active"] = active;
	    }

	    public override void OnDeserialize (SMAP map)
	    {
		    base.OnDeserialize (map);
		    location = (SIntVector2)map["location"];
		    active = (SBoolProperty)map["active"];
	    }
    }
