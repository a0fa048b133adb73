/*
 * Picks one sequence of actions at random when invoked, splices it in to run next ahead of
 * whatever was already queued, then finishes at once. The sequences round-trip through the
 * serialization map as a list of lists.
 */
using System.Collections.Generic;
using FastSerialization;


public class RandomActions : HighwayAction {
	    // List with random actions 
	    [Refugees.EditorAttributes.EditInEditor]
	    public HighwayAction[][] sequences { get; set; }

	    public RandomActions ()
	    {
	    }

	    public override void Invoke ()
	    {
		    base.Invoke();
		    if(sequences == null || sequences.Length == 0)
		    {
				    Done();
				    return;
		    }
			    
		    // GetRandom works on the outer array, so one whole sequence is chosen, not single
		    // actions.
		    HighwayAction[] sequence = sequences.GetRandom();
		    if(_parentTrigger != null)
		    {
				    // Walking backwards while inserting at index 0 keeps the order. For actions A,
				    // B, C, C goes in first, then B, then A, leaving A, B, C at the queue head.
				    for (int idx = sequence.Length - 1; idx >= 0; idx--) 
				    {
						    _parentTrigger.actionsQueue.Insert(0, sequence[idx]);
				    }
		    }
		    else if(_system != null)
		    {
				    for (int idx = sequence.Length - 1; idx >= 0; idx--) 
				    {
						    // Same backward walk, so each insertNext call places its action before
						    // the one inserted just prior.
						    _system.insertNext(sequence[idx], null);
				    }
		    }
		    Done ();
	    }

	    public override void OnSerialize (SMAP map)
	    {
		    base.OnSerialize(map);
		    var list = new FS_SerializationList<FS_SerializationList<HighwayAction>>();
		    // A null sequences array is written as an empty list, so the key that OnDeserialize
		    // reads is always present.
		    foreach (var sequence in sequences ?? new HighwayAction[0][]) 
		    {
				    list.Add((FS_SerializationList<HighwayAction>)sequence);
		    }
		    map["sequences"] = list;
	    }

	    public override void OnDeserialize (SMAP map)
	    {
		    base.OnDeserialize (map);
		    var list = (FS_SerializationList<FS_SerializationList<HighwayAction>>)map["sequences"];
		    sequences = new HighwayAction[list.Count][];
		    for (int idx = 0; idx < list.Count; idx++) 
		    {
				    sequences [idx] = list [idx].ToArray ();
		    }

	    }
    }
