/*
 * Attaches tag strings to a field, property or class; it may be applied several times, each with
 * its own array.
 */
using System;

namespace Refugees.EditorAttributes
{
	[AttributeUsage (AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public class TagAttribute : Attribute
	{
		public string[] tags { get; private set; }

		public TagAttribute (params string[] tags)
		{
			this.tags = tags;
		}
	}
}
