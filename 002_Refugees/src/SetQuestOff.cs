/*
 * Sets the on_quest flag in the main values storage to false and completes at once.
 */
using FastSerialization;

public class SetQuestOff : HighwayAction {


	    public SetQuestOff () {
	    }

    public override void Invoke () {
		    base.Invoke ();
		    ValuesStorage.Main.SetBool("on_quest", false);
		    Done ();
	    }

    }
