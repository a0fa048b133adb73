/*
 * Stores loosely typed named values: Property pairs a name with an object, and Properties keeps an
 * ordered list of them, found by linear search on name. In XML each property is an element named
 * property_0, property_1 and so on in list order, with type, name and value attributes, and
 * reading expects the same names in the same order. For SMAP saving, a Property writes its type
 * name and then puts the value in a section chosen by that type. Reading uses the saved type name
 * to pick the section back.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

using System;

namespace Refugees.Common.Types
{
    using FastSerialization;

    /// <summary>
    /// Custom value holder class
    /// All values serialized as strings, after that parsed automatically
    /// </summary>
    public class Property : IFSSerializable, IXmlSerializable
    {
        public string name;
        public object value;

        public Property()
        { }

        public Property(string name, object value)
        {
            this.name = name;
            this.value = value;
        }

        public void SetValue(object value)
        {
            this.value = value;
        }

        public T GetValue<T>()
        {
            // This is a direct cast, so an int stored here must be read as int. GetValue<float> on
            // it throws InvalidCastException.
            return (T)this.value;
        }

        public object GetValue()
        {
            return value;
        }


        public System.Xml.Schema.XmlSchema GetSchema()
        { return null; }

        public virtual void ReadXml(XmlReader reader)
        {
            reader.MoveToAttribute("type");
            // The type attribute chooses the parser below. Only int, float, string, bool, enum and
            // IntVector2 are handled, and any other type leaves value unchanged.
            Type type = Type.GetType(reader.Value);
            reader.MoveToAttribute("name");
            name = reader.Value;
            reader.MoveToAttribute("value");

            if (type.Equals(typeof(System.Int32)))
                value = int.Parse(reader.Value);
            else if (type.Equals(typeof(System.Single)))
                value = float.Parse(reader.Value);
            else if (type.Equals(typeof(System.String)))
                value = reader.Value;
            else if (type.Equals(typeof(System.Boolean)))
                value = bool.Parse(reader.Value);
            else if (type.IsEnum)
                value = Enum.Parse(type, reader.Value);
            else if (type.Equals(typeof(IntVector2)))
                value = IntVector2.Parse(reader.Value);
        }

        public virtual void WriteXml(XmlWriter writer)
        {
            writer.WriteStartAttribute("type");
            // Requires a non-null value, whose runtime type name becomes the type attribute that
            // ReadXml resolves.
            writer.WriteValue(value.GetType().ToString());
            writer.WriteStartAttribute("name");
            writer.WriteValue(name);
            writer.WriteEndAttribute();

            writer.WriteAttributeFast("value", value);
        }

        public override string ToString()
        {
            return string.Format("{0} = {1}", name, value);
        }

        public Property Copy() {
            // Shallow copy, so a value of reference type is shared between the two Property
            // objects.
            Property copy = (Property)this.MemberwiseClone();
            return copy;
        }

        public void OnSerialize(SMAP map)
        {
            map.Strings["name"] = name;
            // A null value writes only the name. With no type saved, OnDeserialize returns before
            // touching value.
            if (value == null) return;

            Type type = value.GetType();

            map.Strings["type"] = type.GetFastSerializationTypeName();
           
            // Each supported type goes into its own section under "value". Enums are saved by
            // member name under "enum_value" and restored with Enum.Parse. Any other type must
            // implement IFSSerializable, as IntVector2 does, or the cast throws
            // InvalidCastException.
            if (type.Equals(typeof(Int32)))
                map.Ints["value"] = (Int32)value;
            else if (type.Equals(typeof(Single)))
                map.Floats["value"] = (Single)value;
            else if (type.Equals(typeof(System.String)))
                map.Strings["value"] = (String)value;
            else if (type.Equals(typeof(System.Boolean)))
                map.Bools["value"] = (bool)value;
            else if (type.IsEnum)
                map.Strings["enum_value"] = value.ToString();
            else
                map["value"] = (IFSSerializable)value;
        }

        public void OnDeserialize(SMAP map)
        {
            name = map.Strings["name"];

            string typeName = map.Strings["type"];

            if (string.IsNullOrEmpty(typeName)) return;

            Type type = FS_Utility.FindType(typeName);
            
            if(type.Equals(typeof(Int32)))
                value = map.Ints["value"];
            else if (type.Equals(typeof(Single)))
                value = map.Floats["value"];
            else if (type.Equals(typeof(System.String)))
                value = map.Strings["value"];
            else if (type.Equals(typeof(System.Boolean)))
                value = map.Bools["value"];
            else if (type.IsEnum)
                value = Enum.Parse(type, map.Strings["enum_value"]);
            else
                value = map.GetObj("value");
        }
    }

    /// <summary>
    /// List of Property
    /// </summary>
    public class Properties : IFSSerializable, IXmlSerializable
    {

        public Properties()
        {
            _properties = new List<Property>();
        }

        public Properties(params Property[] properties)
        {
            _properties = new List<Property>(properties);
        }

        public List<Property> _properties
        { get; set; }

        /// <summary>
        /// Adds new property with given name
        /// </summary>
        public void AddProperty(string name, object value)
        {
            // Names are not checked for duplicates, and the lookups by name below act on the first
            // match only.
            _properties.Add(new Property(name, value));
        }

        /// <summary>
        /// Adds new property
        /// </summary>
        public void AddProperty(Property property)
        {
            _properties.Add(property);
        }

        /// <summary>
        /// Removes property with given name (if exists)
        /// </summary>
        public void RemoveProperty(string name)
        {
            for (int i = 0; i < _properties.Count; i++)
                if (_properties[i].name == name)
                {
                    // Stops after the first match, so later entries with the same name stay in the
                    // list.
                    _properties.RemoveAt(i);
                    break;
                }
        }

        /// <summary>
        /// Returns specified Property or null if not exists
        /// </summary>
        public Property GetProperty(string name)
        {
            for (int i = 0; i < _properties.Count; i++)
                if (_properties[i].name == name)
                    return _properties[i];

            return null;
        }

        /// <summary>
        /// Returns a Property by index
        /// </summary>
        public Property GetProperty(int pos)
        {
            // Throws ArgumentOutOfRangeException when pos is outside 0 to Length() - 1.
            return _properties[pos];
        }

        public string GetPropertyName(int i)
        {
            return _properties[i].name;
        }

        public bool GetValue<T>(string name, out T obj)
        {
            // Returns false for a missing name, so unlike GetPropertyValue it can tell a missing
            // entry from a stored default. A value of another type throws InvalidCastException.
            obj = default(T);
            Property p = GetProperty(name);
            if (p == null) return false;

            obj = p.GetValue<T>();
            return true;
        }


        public int Length()
        {
            return _properties.Count;
        }

        /// <summary>
        /// Returns true if property with given name exists
        /// </summary>
        public bool HasProperty(string name)
        {
            for (int i = 0; i < _properties.Count; i++)
                if (_properties[i].name == name)
                    return true;
            return false;
        }

        /// <summary>
        /// Returns specified property's value or null if not exists
        /// </summary>
        public T GetPropertyValue<T>(string name)
        {
            Property p = GetProperty(name);
            // For a value type this default is not null but, for example, 0 for int, so a missing
            // property and a stored 0 look the same.
            if (p == null) return default(T);

            return p.GetValue<T>();
        }

        /// <summary>
        /// Sets property's value if exists
        /// </summary>
        public void SetPropertyValue(string name, object value)
        {
            Property p = GetProperty(name);
            // A missing name is not added; AddProperty is needed to create it.
            if (p == null) return;

            p.SetValue(value);
        }

        public System.Xml.Schema.XmlSchema GetSchema()
        { return null; }

        public void ReadXml(XmlReader reader)
        {
            int i = 0;
            // Depth of the container element, used to stop at its own end tag rather than at a
            // nested one.
            int depth = reader.Depth;
            bool isEmpty = reader.IsEmptyElement;
            // An empty container such as <props/> has no end tag, so the loop must not run for it.
            while (!isEmpty && reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Depth == depth)
                    break;
                // Expects property_0, property_1 and so on in order. After a gap, for example
                // property_0 then property_2, no later element matches and the rest are dropped.
                string name = string.Format("property_{0}", i);
                if (reader.Name == name)
                {
                    Property p = new Property();
                    p.ReadXml(reader);
                    // Appends to any properties already present, because the list is not cleared
                    // first.
                    _properties.Add(p);
                    i++;
                }

            }
            // Moves past the container's end tag, or past the empty element, so the caller
            // continues after it.
            reader.Read();
        }

        public void WriteXml(XmlWriter writer)
        { 
            for(int i = 0; i< _properties.Count; i++)
            {
                // Names based on the index let ReadXml restore the list in the same order.
                writer.WriteStartElement(string.Format("property_{0}", i));
                _properties[i].WriteXml(writer);
                writer.WriteEndElement();
            }
        }


        public override string ToString()
        {
            // Joins each Property.ToString, for example "hp = 5, speed = 1.5".
            string[] arr = new string[_properties.Count];
            for (int i = 0; i < arr.Length; i++)
                arr[i] = _properties[i].ToString();
            return string.Join(", ", arr);
        }

        /// <summary>
        /// Returns all values as string array
        /// </summary>
        public string[] GetInfo()
        {
            string[] values = new String[_properties.Count];
            for (int i = 0; i < values.Length; i++)
                values[i] = _properties[i].ToString();
            return values;
        }

        public Properties Copy()
        {
            Properties props = new Properties();

            // Replaces the list the constructor made. Each entry is copied with Property.Copy, so
            // values of reference type are still shared.
            props._properties = new List<Property>();
            for (int i = 0; i < _properties.Count; i++)
                props._properties.Add(_properties[i].Copy());

            return props;
        }

        public void OnSerialize(SMAP map)
        {
            // The list is wrapped in an FS_SerializationList and stored as a nested map, and
            // OnDeserialize replaces _properties with the list read back from the same key.
            map.Objects["_properties"] = _properties.ToFS_SerializationList().ToMap();
        }

        public void OnDeserialize(SMAP map)
        {
            _properties = map.GetObjAs<FS_SerializationList<Property>>("_properties");
        }
    }
}
