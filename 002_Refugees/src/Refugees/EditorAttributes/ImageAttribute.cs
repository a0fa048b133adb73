/*
 * Holds a single library name string for a field or property, set once by the constructor.
 */
using System;
using UnityEngine;

namespace Refugees.EditorAttributes
{
	[AttributeUsage( AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
	public class ImageAttribute : Attribute
	{
		public string lib { get; private set; }

		public ImageAttribute (string lib)
		{
			this.lib = lib;
		}
	}
}
