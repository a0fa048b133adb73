/*
 * Writes and reads IXmlSerializable objects and plain values through XmlWriter and XmlReader. A
 * collection becomes one element with a size attribute and one item child per non-null entry. The
 * Any variants also store the runtime type name in a type attribute, which the readers pass to
 * Type.GetType and Activator.CreateInstance. Readers pair with writers: ReadElementFast with
 * WriteElementFast, ReadArrayElementFast with WriteArrayElementFast or WriteElementsFast, and
 * ReadAnyElement(s) with WriteAnyElement(s). Each reader expects to sit on the element its writer
 * produced.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

public static class XMLExtension
{
	#region Writing with serializable interface support


	/// <summary>
	/// val must not be null, since its text comes from ToString; numbers therefore follow the
	/// current culture.
	/// </summary>
	public static void WriteAttributeFast(this XmlWriter writer, string name, object val)
	{
		writer.WriteStartAttribute(name);
		writer.WriteValue(val.ToString());
		writer.WriteEndAttribute();
	}
	
	/// <summary>
	/// A null value still produces the element, with empty text.
	/// </summary>
	public static void WriteAttributeAsElement(this XmlWriter writer, string name, object val)
	{
		writer.WriteStartElement(name);
		
		if(val != null)
		{
			writer.WriteValue(val.ToString());
		}
		else
		{
			writer.WriteValue(String.Empty);
		}
		
		writer.WriteEndElement();
	}
	
	/// <summary>
	/// The sequence is walked twice, once to count and once to write after Reset, so its enumerator
	/// must support Reset; sequences from iterator methods throw NotSupportedException there.
	/// </summary>
	public static void WriteAttributesAsElements<T>(this XmlWriter writer, string name, IEnumerable<T> array)
	{
		var iter = array.GetEnumerator();
		int size = 0;
		
		while(iter.MoveNext())
		{
			size ++;
		}

		iter.Reset();

		writer.WriteStartElement(name);
		
		WriteAttributeFast(writer, "size", size);
		
		while(iter.MoveNext())
		{
			// Nulls are counted in size but not written, so {x, null, y} gives size 3 with two
			// item children.
			if(iter.Current != null)
			{
				WriteAttributeAsElement(writer, "item", iter.Current);
			}
		}

		writer.WriteEndElement();
	}
	
	public static void WriteElementFast(
		this XmlWriter writer, 
		string name, 
		IXmlSerializable obj)
	{
		writer.WriteStartElement (name);
		
		if(obj != null)
		{
			obj.WriteXml (writer);
		}
		else
		{
			// A null object becomes the text NILL inside the element.
			writer.WriteValue ("NILL");
		}
		
		writer.WriteEndElement ();
	}

	public static void WriteAnyElement<T>(
		this XmlWriter writer, 
		string name, 
		T obj) where T : IXmlSerializable
	{
		writer.WriteStartElement (name);
		// This must come before WriteXml, because attributes can only follow the start tag. The
		// text is the type's namespace-qualified name without an assembly, which Type.GetType
		// resolves only in this assembly or mscorlib.
		WriteAttributeFast(writer, "type", obj.GetType ());
		obj.WriteXml (writer);
		writer.WriteEndElement ();
	}
	
	public static void WriteAnyElements<T>(
		this XmlWriter writer, 
		string name, 
		IEnumerable<T> array) where T : IXmlSerializable
	{
		var iter = array.GetEnumerator();
		int size = 0;
		
		while(iter.MoveNext())
		{
			size ++;
		}

		iter.Reset();

		writer.WriteStartElement (name);
		WriteAttributeFast(writer, "size", size);
		while (iter.MoveNext())
		{
			if(iter.Current != null)
			{
				WriteAnyElement (writer, "item", iter.Current);
			}
		}
		writer.WriteEndElement ();
	}

	public static void ReadElementFast<T>(
		this XmlReader reader, 
		out T obj) where T : IXmlSerializable, new()
	{
		// For value types, default(T) is non-null and is kept; reference types get a new T.
		obj = default(T) != null ? default(T) : new T ();
		
		obj.ReadXml(reader.ReadSubtree());
	}

	public static T ReadElementFast<T>(this XmlReader reader) where T : IXmlSerializable, new()
	{
		T obj = default(T) != null ? default(T) : new T ();
		
		obj.ReadXml(reader.ReadSubtree());
		
		return obj;
	}

	public static void ReadElementFast(this XmlReader reader, IXmlSerializable obj)
	{
		obj.ReadXml(reader.ReadSubtree());
	}

	public static T ReadAnyElement<T>(this XmlReader reader) where T : IXmlSerializable
	{
		T obj;
		ReadAnyElement (reader, out obj);
		return obj;
	}

	public static void ReadAnyElement<T>(this XmlReader reader, out T obj) where T : IXmlSerializable
	{
		obj = default(T);

		reader.MoveToAttribute ("type");
		
		string typeName = reader.Value;

		var type = Type.GetType (typeName);

		// The named type needs a public parameterless constructor.
		obj = (T)Activator.CreateInstance (type);

		// IsStartElement moves the reader off the type attribute and back to its element, where
		// ReadSubtree must start.
		if(reader.IsStartElement())
		{
			XmlReader subRead = reader.ReadSubtree();
			
			// A single Read puts the subtree reader on the element itself, and ReadXml is called
			// once from there.
			if(subRead.Read ())
			{
				obj.ReadXml (subRead);
			}
		}
	}
	
	public static void ReadAnyElements<T>(this XmlReader reader, out T[] array) where T : IXmlSerializable
	{
		// Without a size attribute the result is an empty array; a non-numeric size makes
		// int.Parse throw.
		int size = 0;
		
		if(reader.MoveToAttribute ("size"))
		{
			size = int.Parse (reader.Value);
		}

		array = new T[size];

		// Returns from the size attribute to the element so that ReadSubtree can start there.
		reader.MoveToElement ();
		XmlReader items = reader.ReadSubtree ();

		for(int i = 0; i < size; i ++)
		{
			// If there are fewer item children than size, the loop stops early and the remaining
			// slots keep default(T).
			if(items.ReadToFollowing ("item") == false)
			{
				break;
			}
			
			T obj = default(T);

			reader.MoveToAttribute ("type");
			
			string typeName = reader.Value;
			
			var type = Type.GetType (typeName);
			
			obj = (T)Activator.CreateInstance (type);
			
			if(reader.IsStartElement())
			{
				XmlReader subRead = reader.ReadSubtree();
				
				// Unlike ReadAnyElement, this calls ReadXml again after each Read that still
				// returns a node in the item's subtree.
				while(subRead.Read ())
				{
					obj.ReadXml (subRead);
				}
			}

			array[i] = obj;
		}
	}

	public static T[] ReadAnyElements<T>(this XmlReader reader) where T : IXmlSerializable
	{
		T[] obj;
		ReadAnyElements (reader, out obj);
		return obj;
	}
	
	public static void WriteArrayElementFast(
		this XmlWriter writer, 
		string name,
		params IXmlSerializable[] objs)
	{
		writer.WriteStartElement (name);
		
		// size counts every argument, nulls included, while only the non-null ones become items.
		WriteAttributeFast(writer, "size", objs.Length);
		
		for(int i = 0; i < objs.Length; i ++)
		{
			if(objs[i] != null)
			{
				WriteElementFast(writer, "item", objs[i]);
			}
		}

		writer.WriteEndElement ();
	}
	
	public static void WriteElementsFast<T>(
		this XmlWriter writer, 
		string name, 
		IEnumerable<T> elements)
		where T : IXmlSerializable, new()
	{
		var iter = elements.GetEnumerator();
		int size = 0;
		
		while(iter.MoveNext())
		{
			size ++;
		}

		iter.Reset();

		writer.WriteStartElement(name);
		
		WriteAttributeFast(writer, "size", size);
		
		while (iter.MoveNext())
		{
			if(iter.Current != null)
			{
				WriteElementFast(writer, "item", iter.Current);
			}
		}
		
		writer.WriteEndElement ();
	}
	
	public static void ReadArrayElementFast<T>(this XmlReader reader, out T[] array)
	where T : IXmlSerializable, new()
	{
		int size = 0;
		
		if(reader.MoveToAttribute ("size"))
		{
			size = int.Parse(reader.Value);
		}

		array = new T[size];

		reader.MoveToElement ();
		XmlReader items = reader.ReadSubtree ();

		for(int i = 0; i < size; i ++)
		{
			if(items.ReadToFollowing ("item") == false)
			{
				break;
			}
			
			// Uses the same value-or-new choice as ReadElementFast.
			T obj = default(T) != null ? default(T) : new T ();
			
			XmlReader subRead = reader.ReadSubtree();
			
			while(subRead.Read ())
			{
				obj.ReadXml(subRead);
			}
			
			array[i] = obj;
		}
	}

	/// <summary>
	/// Follows the same steps as the out overload but returns the array instead.
	/// </summary>
	public static T[] ReadArrayElementFast<T>(this XmlReader reader) where T : IXmlSerializable, new()
	{
		int size = 0;
		
		if(reader.MoveToAttribute ("size"))
		{
			size = int.Parse(reader.Value);
		}

		T[] res = new T[size];

		reader.MoveToElement ();
		XmlReader items = reader.ReadSubtree ();

		for(int i = 0; i < size; i ++)
		{
			if(items.ReadToFollowing ("item") == false)
			{
				break;
			}
			
			T obj = default(T) != null ? default(T) : new T ();
			
			XmlReader subRead = reader.ReadSubtree();
			
			while(subRead.Read ())
			{
				obj.ReadXml(subRead);
			}
			
			res[i] = obj;
		}

		return res;
	}


	public static bool ReadStringElement(this XmlReader reader, string name, out string value)
	{
		// On <x>abc</x> with the reader on the start tag, value is "abc" and the reader is left on
		// the text node.
		if(reader.Name == name && reader.IsStartElement ())
		{
			reader.Read ();
			value = reader.Value;
			return true;
		}
		value = null;
		return false;
	}

	public static bool MoveToElement(this XmlReader reader, string name)
	{
		// On a match the reader steps inside the element; with no match it stays where it was.
		if(reader.Name == name && reader.IsStartElement ())
		{
			reader.Read ();
			return true;
		}
		return false;
	}

	public static bool IsElement(this XmlReader reader, string name)
	{
		// Makes the same test without moving the reader.
		if(reader.Name == name && reader.IsStartElement ())
		{
			return true;
		}
		return false;
	}
	
	#endregion
}
