/*
 * Tags a property with a resource library name, held in one public string field.
 */
using UnityEngine;
using System;

[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
public class ResourceLibraryObjectAttribute : Attribute
{
	public string library;

	public ResourceLibraryObjectAttribute(string library)
	{
		this.library = library;
	}
}
