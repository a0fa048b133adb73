/*
 * Abstract base for serializable entities that carry an InstanceID and a dataID. OnSerialize
 * writes a type name from FS_Utility and both IDs as SMAP strings, and OnDeserialize reads the IDs
 * back under the same keys.
 */
using UnityEngine;
using FastSerialization;
using Refugees.Common;
using Refugees.Entities;
using Refugees.Common.Abstract;
using Refugees.EditorAttributes;

namespace Refugees.Entities
{
	public abstract class Entity : IFSSerializable, DataPrototype
	{
		[EditInEditor]
		public string InstanceID { get; set; }

		public string dataID { get; set; }

		protected Entity() { }

		internal virtual void OnCreated() { }
		internal virtual void OnDestroyed() { }

		#region Copy

		/// <summary>
		/// Shallow copy: reference-typed members are shared with the original.
		/// </summary>
		public virtual Entity Copy ()
		{
			return this.MemberwiseClone () as Entity;
		}

		#endregion

		#region IFSSerializable
		
		public virtual void OnSerialize (SMAP map)
		{
			map.name = FS_Utility.GetFastSerializationTypeName(this.GetType());

			map.Strings["dataID"] = this.dataID;
			map.Strings["instanceID"] = this.InstanceID;
		}
		
		public virtual void OnDeserialize (SMAP map)
		{
			this.dataID = map.Strings["dataID"];
			this.InstanceID = map.Strings["instanceID"];
		}

		#endregion
	}
}
