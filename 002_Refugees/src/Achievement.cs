/*
 * Achievement data objects that, once activated, listen to one event group. When the matching
 * event arrives and the unlock condition holds, they set the Steam achievement and stop listening.
 * They are read from serialized maps and activated by AchievementManager.
 */
using Refugees;
using Refugees.Common.Abstract;
using Refugees.Common.Events;
using Refugees.Conditions;
using FastSerialization;
using Refugees.EditorAttributes;
using Refugees.Util;

public class Achievement : IFSSerializable, DataPrototype, IListener
{
	public string dataID { get; set; }

	[EditInEditor]
	public string m_achievementID{ get; set; }
	[EditInEditor]
	public EventGroup m_notificationGroup{ get; set; }
	[EditInEditor]
	public EventID m_notificationID{ get; set; }
	[EditInEditor]
	public Condition m_unlockCondition{ get; set; }

	public void Activate()
	{
		MessageSystem.RegisterListener(m_notificationGroup, this);
	}

	public void Deactivate()
	{
		MessageSystem.UnregisterListener(m_notificationGroup, this);
	}

	/// <summary>
	/// An empty notification ID lets any event from the group count, and a null condition unlocks
	/// at once. Deactivating afterwards keeps the achievement from being set again while the game
	/// runs.
	/// </summary>
	public void OnNotify(EventID ev)
	{
		if (ev == m_notificationID || string.IsNullOrEmpty(m_notificationID))
		{
			if (m_unlockCondition == null || m_unlockCondition.IsTrue())
			{
				RDEBUG.LOG("Achievement unlocked - '{0}'", m_achievementID);
				Steamworks.SteamUserStats.SetAchievement (m_achievementID);
				Deactivate();
			}
		}
	}

	/// <summary>
	/// Keys written here must match those read in OnDeserialize and those used in the data files.
	/// </summary>
	public void OnSerialize(SMAP map)
	{
		map.name = FS_Utility.GetFastSerializationTypeName(this.GetType());
		map.Strings["dataID"] = dataID;
		map.Strings ["m_achievementID"] = m_achievementID;
		map["m_notificationGroup"] = m_notificationGroup;
		map["m_notificationID"] = m_notificationID;
		map["m_unlockCondition"] = m_unlockCondition;
	}

	public void OnDeserialize(SMAP map)
	{
		dataID = map.Strings["dataID"];
		m_achievementID = map.Strings ["m_achievementID"];
		m_notificationGroup = (EventGroup)map["m_notificationGroup"];
		m_notificationID = (EventID)map["m_notificationID"];
		m_unlockCondition = (Condition)map["m_unlockCondition"];
	}
}
