/*
 * Tests a trigger found by id in TriggersManager: whether it is active, inactive, or loaded.
 * Active and inactive read the trigger object's flag, while loaded asks the manager directly.
 * Values are saved under fixed string keys rather than nameof.
 */
using FastSerialization;
using Refugees.EditorAttributes;

namespace Refugees.Game.Conditions
{
	public class TriggerCondition : Refugees.Conditions.Condition
	{
		public enum TriggerConditionType
		{
			active,
			inactive,
			loaded
		}

		[EditInEditor]
		public string triggerID { get; set; }
		[EditInEditor]
		public TriggerConditionType triggerCondType { get; set; }

		public override bool IsTrue()
		{
			switch (triggerCondType)
			{
				case TriggerConditionType.active:
					return TriggersManager.GetTrigger(triggerID).active;
				case TriggerConditionType.inactive:
					return !TriggersManager.GetTrigger(triggerID).active;
				case TriggerConditionType.loaded:
					return TriggersManager.IsLoaded(triggerID);
			}

			return false;
		}

		public override void OnSerialize(SMAP map)
		{
			base.OnSerialize(map);

			map.Strings["triggerID"] = triggerID;
			// The key text is spelled "triigerCondType", the same as the read in OnDeserialize,
			// and saved data uses that spelling.
			map.Strings["triigerCondType"] = triggerCondType.ToString();
		}

		public override void OnDeserialize(SMAP map)
		{
			base.OnDeserialize(map);

			triggerID = map.Strings["triggerID"];
			triggerCondType = map.GetEnum<TriggerConditionType>("triigerCondType");
		}
	}
}
