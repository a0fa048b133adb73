/*
 * Marker attribute without data, applied once to a class, struct or field.
 */
using System;

namespace Refugees.EditorAttributes
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Field, AllowMultiple = false)]
	public class NonReflectable : Attribute
	{
		public NonReflectable ()
		{
		}
	}
}
