/*
 * Base listener with empty activation and notification hooks. It serializes only the type name and
 * dataID, which subclasses such as PawnUnlocker extend before adding their own fields.
 */
using FastSerialization;
using Refugees.Common.Abstract;
using Refugees.Common.Events;

public class GameListener : IFSSerializable, DataPrototype, IListener
{
	public string dataID { get; set; }

	public virtual void Activate(){}
	public virtual void Deactivate(){}
	public virtual void OnNotify(EventID ev){}
	public virtual void OnSerialize(SMAP map)
	{
		map.name = FS_Utility.GetFastSerializationTypeName(this.GetType());
		map.Strings ["dataID"] = dataID;
	}
	public virtual void OnDeserialize(SMAP map){dataID = map.Strings["dataID"];}
}
