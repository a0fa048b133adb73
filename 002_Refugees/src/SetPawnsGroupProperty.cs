/*
 * Writes one property value onto a pawns group found by instance ID. It adds the property if the
 * group lacks it and overwrites it otherwise. The group ID, property name and value are edited and
 * serialized as property objects.
 */
using FastSerialization;
using Refugees.Common.Types;
using Refugees.EditorAttributes;
using Refugees.Game.Entities;
using Refugees.Util;

public class SetPawnsGroupProperty : HighwayAction {
	[EditInEditor]
	public SStringProperty targetGroupID { get; set; }

	[EditInEditor]
	public SStringProperty targetPropertyName { get; set; }

	[EditInEditor]
	public SProperty targetPropertyVaule { get; set; }

	    public SetPawnsGroupProperty ()
	    {
	    }

	    public override void Invoke ()
	    {
		    base.Invoke ();
		    PawnsGroup pawnsGroup = EntityManager.GetInstance<PawnsGroup>(targetGroupID.Value);
		    if(pawnsGroup == null)
		    {
				    // A missing group is logged, and the action completes without writing
				    // anything.
				    RDEBUG.LOG("Coudn't find pawns group \"{0}\"", targetGroupID.Value);
				    Done ();
				    return;
		    }

		    
		    // HasProperty chooses between adding and setting, so the action works whether or not
		    // the property already exists on the group.
		    if(!pawnsGroup.properties.HasProperty(targetPropertyName.Value))
		    {
				    pawnsGroup.properties.AddProperty(targetPropertyName.Value, targetPropertyVaule.GetObjectValue());
		    }
		    else
		    {
				    pawnsGroup.properties.SetPropertyValue(targetPropertyName.Value, targetPropertyVaule.GetObjectValue());
		    }
		    Done ();
	    }

	    public override void OnSerialize (SMAP map)
	    {
		    base.OnSerialize (map);
		    map["targetGroupID"] = targetGroupID;
		    map["targetPropertyName"] = targetPropertyName;
		    // Stored under the key targetPropertyValue, which is spelled differently from the C#
		    // property; OnDeserialize reads the same key.
		    map["targetPropertyValue"] = targetPropertyVaule;
	    }

	    public override void OnDeserialize (SMAP map)
	    {
		    base.OnDeserialize (map);
		    targetGroupID = (SStringProperty)map["targetGroupID"];
		    targetPropertyName = (SStringProperty)map["targetPropertyName"];
		    targetPropertyVaule = (SProperty)map["targetPropertyValue"];
	    }
    }
