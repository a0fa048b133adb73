/*
 * For each type in this assembly, builds once a list of the type itself followed by its
 * non-abstract subclasses, with a parallel list of short names at the same indices. The lookup
 * methods translate between a type and its position in that list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class TypeExtension
{
	private static Dictionary<Type, List<Type>> _types;
	private static Dictionary<Type, List<string>> _typesNames;

	static TypeExtension()
	{
		_types = new Dictionary<Type, List<Type>> ();
		_typesNames = new Dictionary<Type, List<string>>();


		Type [] types = System.Reflection.Assembly.GetAssembly(typeof(TypeExtension)).GetTypes();

		foreach(Type type in types)
		{
			if(_types.ContainsKey(type))
			{
				continue;
			}

			// Index 0 is always the base type, abstract or not. Example: abstract A with concrete
			// B and C gives [A, B, C] when GetTypes lists B first, so GetDerivedTypeOf(A, 2) is C.
			// An interface lists only itself, since IsSubclassOf ignores implementing classes.
			List<Type> derived = new List<Type>{type};
			List<string> derivedNames = new List<string>{type.Name};

			foreach(Type derivedType in types)
			{
				if(derivedType.IsAbstract)
				{
					continue;
				}

				if(derivedType.IsSubclassOf(type))
				{
					derived.Add(derivedType);
					derivedNames.Add(derivedType.Name);
				}
			}

			_types.Add(type, derived);
			_typesNames.Add(type, derivedNames);
		}
	}

	public static string[] GetNamesOfTypeSubclasses(Type type)
	{
		return _typesNames[type].ToArray();
	}

	/// <summary>
	/// Returns -1 when type is not among baseType's entries.
	/// </summary>
	public static int GetRelativeIndexOfType(Type baseType, Type type)
	{
		return _types[baseType].IndexOf(type);
	}

	/// <summary>
	/// Falls back to type itself for a negative index, an unknown type, or an index past the end of
	/// the list.
	/// </summary>
	public static Type GetDerivedTypeOf(Type type, int index)
	{
		if(index < 0)
		{
			return type;
		}

		if(!_types.ContainsKey(type))
		{
			return type;
		}

		if(_types[type].Count == 0 || index >= _types[type].Count)
		{
			return type;
		}

		return _types[type][index];
	}
}
