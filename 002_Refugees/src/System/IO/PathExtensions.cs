using UnityEngine;
using System;
using System.IO;

namespace System.IO
{
	public static class PathExtensions
	{
		/// <summary>
		/// Folds the parts together with Path.Combine starting from an empty string. A rooted later
		/// part discards everything before it.
		/// </summary>
		public static string CombinePathes(params string[] pathes)
		{
			// check if path array is empty or contain less then two elements
			if(pathes == null || pathes.Length < 2)
			{
				throw new Exception("CombinePathes error : wrong args, parameter \"pathes\" ethier null or length is less then 2");
			}

			string result = string.Empty;

			for(int i = 0; i < pathes.Length; i++)
			{
				result = Path.Combine(result, pathes[i]);
			}

			return result;
		}
	}
}
