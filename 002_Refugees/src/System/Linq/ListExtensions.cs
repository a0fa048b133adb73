/*
 * List versions of the array callbacks, plus a ToArray that passes null through, a resize helper
 * and an in-place sort.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

namespace System.Linq
{
	public static class ListExtensions
	{
		public static T[] ToArraySafe<T>(this List<T> list)
		{
			if(list == null)
			{
				return null;
			}
			
			return list.ToArray();
		}
		
		/// <summary>
		/// These foreach loops throw if the action adds or removes list items; the For overloads
		/// use an index instead.
		/// </summary>
		public static void Where<T>(this List<T> list, Func<T, bool> predicate, Action action)
		{
			foreach(T element in list)
			{
				if(predicate.Invoke(element))
				{
					action.Invoke();
				}
			}
		}
		
		public static void Where<T>(this List<T> list, Func<T, bool> predicate, Action<T> action)
		{
			foreach(T element in list)
			{
				if(predicate.Invoke(element))
				{
					action.Invoke(element);
				}
			}
		}
		
		public static void For<T>(this List<T> list, Action<T> action)
		{
			for(int i = 0; i < list.Count; i ++)
			{
				action.Invoke(list[i]);
			}
		}
		
		public static void For<T>(this List<T> list, Action<T, int> action)
		{
			for(int i = 0; i < list.Count; i ++)
			{
				action.Invoke(list[i], i);
			}
		}
		
		/// <summary>
		/// Trims items from the end or pads with default(T). For example, [a, b, c] fitted to 2
		/// becomes [a, b], and fitted to 5 becomes [a, b, c, default, default]. A negative size
		/// empties the list.
		/// </summary>
		public static List<T> FitList<T>(this List<T> list, int targetSize)
		{
			while(list.Count > targetSize && list.Count > 0)
			{
				list.RemoveAt(list.Count - 1);
			}
			
			while(list.Count < targetSize)
			{
				list.Add(default(T));
			}
			
			return list;
		}

		public static void ReorderBy<T, TKey>(this List<T> list, Func<T, TKey> func)
		{
			// ToList must run before Clear, because OrderBy is deferred and enumerating it after
			// clearing would find an empty list.
			IEnumerable<T> source = list.OrderBy(func).ToList();
			list.Clear();
			foreach(T i in source)
			{
				list.Add(i);
			}
		}
	}
}
