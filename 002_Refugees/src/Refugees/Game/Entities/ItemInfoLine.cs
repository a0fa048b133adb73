/*
 * Pairs a localized text line with a property ID, both editable in the editor. It serializes its
 * type name and both fields under the same keys it reads back.
 */
using FastSerialization;
using Refugees.EditorAttributes;

namespace Refugees.Game.Entities
{
	public class ItemInfoLine : IFSSerializable
	{
		public ItemInfoLine() { }

		[EditInEditor]
		public LText line { get; set; }

		[EditInEditor]
		public string propertyID { get; set; }

		#region Serialization
		public void OnSerialize(SMAP map)
		{
			map.name = FS_Utility.GetFastSerializationTypeName(GetType());
			map["line"] = line;
			map.Strings["propertyID"] = propertyID;
		}

		public void OnDeserialize(SMAP map)
		{
			line = (LText)map["line"];
			propertyID = map.Strings["propertyID"];
		}
		#endregion
	}
	
}
