/*
 * Holds a player's pawns group and tasks, and writes them to or reads them from a serialization
 * map under the keys "pawnsGroup" and "tasks".
 */
using UnityEngine;
using FastSerialization;
using Refugees.Game.Entities;

namespace Refugees.Game {
	public class Player : IFSSerializable {
		public EntityPtr<PawnsGroup> pawnsGroup = null;
		public GameTasks tasks = null;

		public Player() {
		}

		public void OnSerialize(SMAP map) {
			map.name = FastSerialization.FS_Utility.GetFastSerializationTypeName(this.GetType());
			map["pawnsGroup"] = pawnsGroup;
			map["tasks"] = tasks;
		}

		public void OnDeserialize(SMAP map) {
			// The keys must match the ones written in OnSerialize.
			pawnsGroup = (EntityPtr<PawnsGroup>) map["pawnsGroup"];
			tasks = (GameTasks) map["tasks"];
		}
	}
}
