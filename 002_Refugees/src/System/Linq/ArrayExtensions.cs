/*
 * Callback-style loops for arrays. Where runs an action for each element that passes the
 * predicate, For runs it for every element with an optional index, and ReorderBy sorts the array
 * in place.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

namespace System.Linq
{
	public static class ArrayExtensions
	{
		/// <summary>
		/// The action takes no argument, so it simply runs once per match, for example to count
		/// matches.
		/// </summary>
		public static void Where<T>(this T[] array, Func<T, bool> predicate, Action action)
		{
			foreach(T element in array)
			{
				if(predicate.Invoke(element))
				{
					action.Invoke();
				}
			}
		}
		
		public static void Where<T>(this T[] array, Func<T, bool> predicate, Action<T, int> action)
		{
			for(int i = 0; i < array.Length; i ++)
			{
				if(predicate.Invoke(array[i]))
				{
					action.Invoke(array[i], i);
				}
			}
		}

		public static void For<T>(this T[] array, Action<T> action)
		{
			for(int i = 0; i < array.Length; i ++)
			{
				action.Invoke(array[i]);
			}
		}
		
		public static void For<T>(this T[] array, Action<T, int> action)
		{
			for(int i = 0; i < array.Length; i ++)
			{
				action.Invoke(array[i], i);
			}
		}

		/// <summary>
		/// Writes the ordered sequence back into the same array, and elements with equal keys keep
		/// their relative order.
		/// </summary>
		public static void ReorderBy<T, TKey>(this T[] array, Func<T, TKey> func)
		{
			IEnumerable<T> source = array.OrderBy(func);
			IEnumerator<T> iter = source.GetEnumerator();
			int i = 0;
			while (iter.MoveNext())
			{
			    array[i++] = iter.Current;
			}
		}
	}
}
