/*
 * Marker attribute with no data, applied at most once per class or property and inherited by
 * subclasses.
 */
using UnityEngine;
using System;

namespace Refugees.EditorAttributes
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
	public class EnumFlagAttribute : Attribute
	{
		public EnumFlagAttribute ()
		{

		}
	}
}
