/*
 * Stores a world index in the current game session and completes, leaving the session untouched
 * when none exists.
 */
using FastSerialization;
using Refugees.Common.Types;
using Refugees.EditorAttributes;
using Refugees.Game;


public class SetWorldIndex : HighwayAction {
		[EditInEditor]
		public SIntProperty index { get; set; }

	    public SetWorldIndex ()
	    {
	    }

	    public override void Invoke ()
	    {
		    base.Invoke ();
		    var session = RefugeesGame.GetCurrentSession();
		    if(session != null)
		    {
			    // The index is kept as a serializable property object and unwrapped through Value
			    // here.
			    session.m_worldIndex = index.Value;
			}
		    Done ();
	    }

	    public override void OnSerialize (SMAP map)
	    {
		    base.OnSerialize (map);
		    map["index"] = index;
	    }

	    public override void OnDeserialize (SMAP map)
	    {
		    base.OnDeserialize (map);
		    index = (SIntProperty)map["index"];
	    }
    }
