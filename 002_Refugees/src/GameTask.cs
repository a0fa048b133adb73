/*
 * Holds one task entry (id, localized text, priority, color, interactable flag and a
 * HighwayAction) that FastSerialization can save and restore. Identity rests on the id alone:
 * Equals, == and != all go through CompareTasks, and CompareTo gives 0 for equal ids and otherwise
 * orders by priority.
 */
using System;

using UnityEngine;

using FastSerialization;

using Refugees.Util;
using Refugees.Common;
using Refugees.EditorAttributes;

public class GameTask : IFSSerializable, IComparable<GameTask>
{
	[EditInEditor]
	public string id { get; set; }

	[EditInEditor]
	public LText text { get; set; }

	[EditInEditor]
	public int priority { get; set; }

	[EditInEditor]
	public Color color { get; set; }

	[EditInEditor]
	public bool interactable { get; set; }

	[EditInEditor]
	public HighwayAction action { get; set; }

	#region Serialization
	/// <summary>
	/// Keys written here must match the ones read in OnDeserialize; the color is stored as a nested
	/// map through ColorToSMAP.
	/// </summary>
	public void OnSerialize(SMAP map)
	{
		map.name = this.GetType().GetFastSerializationTypeName();
		
		map.Strings["id"] = id;
		map["text"] = text;
		map.Ints["priority"] = priority;
		map.Objects["color"] = ColorExtension.ColorToSMAP(color);
		map.Bools["interactable"] = interactable;
		map["action"] = action;
	}
	
	public void OnDeserialize(SMAP map)
	{
		this.id = map.Strings["id"];
		this.text = map["text"] as LText;
		this.priority = map.Ints["priority"];
		this.color = map.Objects["color"].ColorFromSMAP();
		this.interactable = map.Bools["interactable"];
		this.action = map["action"] as HighwayAction;
	}
	#endregion

	public override bool Equals(object obj)
	{
		return CompareTasks(this, obj as GameTask);
	}

	public override int GetHashCode()
	{
		return base.GetHashCode();
	}

	/// <summary>
	/// Two nulls are equal and one null is unequal. Otherwise only the id strings are compared, so
	/// tasks with the same id but different text or priority count as equal.
	/// </summary>
	public static bool CompareTasks(GameTask lhs, GameTask rhs)
	{
		bool lnn = !ReferenceEquals(lhs, null);
		bool rnn = !ReferenceEquals(rhs, null);

		if(!lnn && !rnn) {
			return true;
		}

		if(!lnn || !rnn) {
			return false;
		}

		return lhs.id == rhs.id;
	}

	/// <summary>
	/// Priority decides only when ids differ: 5 against 3 gives 1, 3 against 5 gives -1, and equal
	/// priorities with different ids give -1.
	/// </summary>
	public int CompareTo(GameTask other)
	{
		if(other == null)
		{
			return 1;
		}

		if(CompareTasks(this, other))
		{
			return 0;
		}

		return (priority > other.priority) ? 1 : -1;
	}

	public static bool operator == (GameTask lhs, GameTask rhs)
	{
		return CompareTasks(lhs, rhs);
	}

	public static bool operator != (GameTask lhs, GameTask rhs)
	{
		return !CompareTasks(lhs, rhs);
	}
}
