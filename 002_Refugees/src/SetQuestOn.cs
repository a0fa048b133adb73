/*
 * Sets the on_quest flag in the main values storage to true and completes at once.
 */
using FastSerialization;


public class SetQuestOn : HighwayAction {


	    public SetQuestOn () {
	    }

    public override void Invoke () {
		    base.Invoke ();
		    ValuesStorage.Main.SetBool("on_quest", true);
		    Done ();
	    }

    }
