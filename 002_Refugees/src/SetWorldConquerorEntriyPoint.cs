/*
 * Moves the entry point of the first faction in the WorldConqueror rule to a configured map
 * position, then completes. It reaches the rule through the rules manager and runs an assert at
 * each step.
 */
using FastSerialization;
using Refugees.Common.Types;
using Refugees.EditorAttributes;
using Refugees.Game;
using Refugees.Util;


public class SetWorldConquerorEntriyPoint : HighwayAction {
		[EditInEditor]
		public SIntVector2 entryPoint { get; set; }

	    public SetWorldConquerorEntriyPoint ()
	    {
	    }
		/// <summary>
		/// Меняет точку спавна первого императора.
		/// </summary>
	    public override void Invoke ()
	    {
		    base.Invoke();
		    RulesManager rules = RefugeesGame.GetRules();
		    RDEBUG.ASSERT(rules == null, "Rules Manager is not initialzied!");
		    WorldConqueror worldConq = rules.GetRule <WorldConqueror>();
		    RDEBUG.ASSERT(worldConq == null, "WorldConqueror is not activated!");
		    RDEBUG.ASSERT(worldConq.fractions == null || worldConq.fractions.Length == 0, "WorldConqueror fractions is null or empty");
		    // Only the faction at index 0 is changed; any other factions keep their entry points.
		    var fraction = worldConq.fractions[0];
		    RDEBUG.ASSERT(fraction == null, "fraction is null!");
			fraction.entryPoint = entryPoint;
		    Done ();
	    }

	    public override void OnSerialize (SMAP map)
	    {
		    base.OnSerialize (map);
		    map["entryPoint"] = entryPoint;
	    }

	    public override void OnDeserialize (SMAP map)
	    {
		    base.OnDeserialize (map);
		    entryPoint = (SIntVector2)map["entryPoint"];
	    }
    }
