/*
 * Keeps an ordered list of GameTask entries that can be added, removed by instance or by id,
 * cleared, copied out as an array, and saved or restored through FastSerialization.
 */
using System.Collections.Generic;

using UnityEngine;

using FastSerialization;

using Refugees.Util;
using Refugees.Common;

public class GameTasks : IFSSerializable
{
	private List<GameTask> m_tasks = new List<GameTask>();

	public GameTasks() {}

	public void AddTask(GameTask task)
	{
		m_tasks.Add(task);
	}

	/// <summary>
	/// List.Remove uses GameTask.Equals, which compares ids, so this removes the first task with
	/// the same id even when it is a different instance.
	/// </summary>
	public void RemoveTask(GameTask task)
	{
		m_tasks.Remove(task);
	}

	/// <summary>
	/// Stops after the first match, so later tasks with the same id stay in the list.
	/// </summary>
	public void RemoveTask(string id)
	{
		for(int i = 0; i < m_tasks.Count; i++) {
			if(m_tasks[i].id == id) {
				m_tasks.RemoveAt(i);
				break;
			}
		}
	}

	public void RemoveAll()
	{
		this.m_tasks.Clear();
	}

	public GameTask[] GetTasks()
	{
		return m_tasks.ToArray();
	}

	#region FastSerialization
	public void OnSerialize(SMAP map)
	{
		map.name = this.GetType().GetFastSerializationTypeName();

		map["m_tasks"] = m_tasks.ToFS_SerializationList();
	}

	public void OnDeserialize(SMAP map)
	{
		m_tasks = map.GetObjAs<FS_SerializationList<GameTask>>("m_tasks");
	}

	#endregion
}
