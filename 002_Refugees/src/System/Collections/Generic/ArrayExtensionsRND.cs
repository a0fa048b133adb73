/*
 * Array helpers. IsEmpty treats null and zero length alike, and the random helpers share one
 * static System.Random for picking elements and shuffling.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public static class _ArrayExtensions
{
	public static bool IsEmpty<T>(this T[] array)
	{
		return array == null || array.Length == 0;
	}
}

namespace System.Collections.Generic
{
	public static class ArrayExtensions
	{
		static System.Random _random = new System.Random();
		
		public static T GetRandom<T>(this T[] array)
		{
			if(array == null || array.Length == 0)
			{
				return default(T);
			}
			
			if(array.Length == 1)
			{
				return array[0];
			}
			
			return array[_random.Next(0, array.Length)];
		}
		
		/// <summary>
		/// Picks amount distinct positions by retrying random indices until an unused one comes up,
		/// with resulted marking the used positions. An amount above the length is clamped, so a
		/// 3-element array with amount 5 returns all three elements in random order.
		/// </summary>
		public static T[] GetRandomRange<T>(this T[] array, int amount)
		{
			if(array == null || array.Length == 0)
			{
				return null;
			}
			
			if(amount > array.Length)
			{
				amount = array.Length;
			}
			
			T[] result = new T[amount];
			
			bool[] resulted = new bool[array.Length];
			
			for(int i = 0; i < amount;)
			{
				int randIndex = _random.Next(array.Length);
				
				if(!resulted[randIndex])
				{
					result[i] = array[randIndex];
					i ++;
					resulted[randIndex] = true;
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Not an extension method. It replaces the caller's variable with a new shuffled array,
		/// filling slots from the last one down, so other references to the old array keep the old
		/// order.
		/// </summary>
		public static void Randomize<T>(ref T[] array)
		{
			int amount = array.Length;
			
			List<T> source = new List<T>(array);
			
			array = new T[amount];
			
			while(source.Count > 0)
			{
				int randomIndex = _random .Next(source.Count);
				
				array[source.Count - 1] = source[randomIndex];
				source.RemoveAt(randomIndex);
			}
		}
	}
}
