/*
 * Builds the achievement list from every text asset under Resources/Data/Achievements, then
 * activates those that Steam does not report as already unlocked. Each asset's text is copied into
 * a memory stream so the serializer can parse it into a map, which a new Achievement then reads.
 * Init runs at game startup, after the Steam manager object is created.
 */
using System.Collections.Generic;
using System.IO;
using FastSerialization;
using FastSerialization.SM;
using UnityEngine;
using Steamworks;
using Refugees.Util;
using Refugees.Common.Events;

public static class AchievementManager
{
	/// <summary>
	/// Replaced with a new list on every Init call.
	/// </summary>
	static List<Achievement> s_achievements;

	public static void Init()
	{
		RDEBUG.LOG ("Initialising achievements");
		s_achievements = new List<Achievement> ();

		TextAsset[] achievementTextAssets = Resources.LoadAll<TextAsset> ("Data/Achievements");

		foreach (TextAsset aTAss in achievementTextAssets) 
		{
			MemoryStream hfsm = new MemoryStream ();
			StreamWriter hfsmw = new StreamWriter ((Stream)hfsm);
			hfsmw.Write (aTAss.text);
			hfsmw.Flush ();
			hfsm.Position = 0;

			SMAP map = new SMAP ();
			FS_Serializer serializer = new SM_Serializer (map, (Stream)hfsm);
			serializer.Read ();
			serializer.Close ();
			hfsmw.Close ();
			hfsm.Close ();

			Achievement achievement = new Achievement ();
			achievement.OnDeserialize (map);

			s_achievements.Add (achievement);
		}

		RDEBUG.LOG ("Steam running check: result {0}", SteamAPI.IsSteamRunning ());

		foreach (Achievement an_achievement in s_achievements) 
		{
			bool achievementUnlocked = false;
			// Achievements already unlocked are left inactive, so they never listen for events.
			SteamUserStats.GetAchievement (an_achievement.m_achievementID, out achievementUnlocked);
			if (!achievementUnlocked)
			{
				RDEBUG.LOG("Activating achievement {0}|{1}", an_achievement.m_achievementID, an_achievement.dataID);
				an_achievement.Activate();
			}
			else
			{
				RDEBUG.LOG("Achievement {0}|{1} is unlocked", an_achievement.m_achievementID, an_achievement.dataID);		
			}
		}

		RDEBUG.LOG ("Initialising achievements: Done");
	}
}
