/*
 * Random pick and in-place shuffle for List<T>; GetRandom returns default(T) for an empty list.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace System.Collections.Generic
{
	public static class ListExtensions
	{
		static Random rand = new Random ();
		
		public static T GetRandom<T>(this List<T> list) // extension method
		{
			if(list.Count == 0)
			{
				return default(T);
			}
			
		    return list[rand.Next(0, list.Count)];
		}
		
		/// <summary>
		/// Moves items from a copy back into the list in random order. It uses a Random created on
		/// each call, not the shared rand field.
		/// </summary>
		public static void Randomize<T>(this List<T> list)
		{
			Random _rand = new Random();
			int amount = list.Count;
			List<T> source = new List<T>(list);
			list.Clear();
			
			while(list.Count != amount)
			{
				int randomIndex = _rand.Next(source.Count);
				
				list.Add(source[randomIndex]);
				source.RemoveAt(randomIndex);
			}
		}
	}
}
