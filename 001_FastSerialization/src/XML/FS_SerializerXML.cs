/*
 * Writes a SMAP as XML and reads it back. A map becomes an element named after its encoded map
 * name, holding optional int, float, string, bool and obj sections in which each entry is an
 * element named after its encoded key. Each obj entry holds either a whole nested map element or
 * the text NULL. Nested maps are handled by child serializers that share the parent's writer, or
 * read from a subtree of the parent's reader. Only the root creates them, so Close on the root
 * finishes the output.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;

namespace FastSerialization.XML
{
    /// <summary>
    /// Serializer class for XML types.
    /// </summary>
    public class FS_SerializerXML : FS_Serializer
    {
        public FS_SerializerXML(SMAP map, Stream stream)
            :
            base(map, stream)
        {

        }

        #region XML Constants
        private const string NAME_TOKEN = "name";

        private const string INT_TOKEN = "int";

        private const string FLOAT_TOKEN = "float";

        private const string STRING_TOKEN = "string";

        private const string BOOL_TOKEN = "bool";

        private const string OBJ_TOKEN = "obj";

        private const string NULL_TOKEN = "NULL";

        #endregion

        #region Members
        XmlReader reader = null;

        XmlWriter writer = null;

        #endregion

        public override void Read()
        {
            if (reader == null)
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                // Fragment conformance matches the writer. Ignoring whitespace is needed because
                // the section loops below expect each Read to land on an element or its text, not
                // on the indentation the writer adds.
                settings.ConformanceLevel = ConformanceLevel.Fragment;
                settings.IgnoreWhitespace = true;
                settings.DtdProcessing = DtdProcessing.Prohibit;
                settings.XmlResolver = null;

                reader = XmlReader.Create(m_stream, settings);
            }


            if (reader.Read() && reader.IsStartElement())
            {
                m_map.name = XmlConvert.DecodeName(reader.Name);
            }


            XmlReader intReader;
            XmlReader floatReader;
            XmlReader stringReader;
            XmlReader objectsReader;
            XmlReader boolReader;

            while (reader.Read())
            {
                if (reader.IsStartElement() && reader.Name == INT_TOKEN)
                {
                    intReader = reader.ReadSubtree();
                    intReader.Read();
                    // Each pass reads an entry's start element (its decoded key), then its text,
                    // then its end element. The final pass lands on the section's end element,
                    // where the inner Read fails and the loop ends.
                    while (intReader.Read())
                    {
                        string name = XmlConvert.DecodeName(intReader.Name);
                        if (intReader.Read())
                        {
                            int value = Int32.Parse(intReader.Value);
                            m_map.Ints[name] = value;
                        }
                        intReader.Read();
                    }
                }

                if (reader.IsStartElement() && reader.Name == FLOAT_TOKEN)
                {
                    floatReader = reader.ReadSubtree();
                    floatReader.Read();
                    while (floatReader.Read())
                    {
                        string name = XmlConvert.DecodeName(floatReader.Name);
                        if (floatReader.Read())
                        {
                            // XmlConvert reads floats independently of culture, matching how
                            // WriteValue formats them.
                            float value = XmlConvert.ToSingle(floatReader.Value);
                            m_map.Floats[name] = value;
                        }
                        floatReader.Read();
                    }
                }

                if (reader.IsStartElement() && reader.Name == STRING_TOKEN)
                {
                    stringReader = reader.ReadSubtree();
                    stringReader.Read();
                    while (stringReader.Read())
                    {
                        string name = XmlConvert.DecodeName(stringReader.Name);
                        // Empty strings are written as empty elements, which have no text node.
                        // For a non-empty string, Read lands on the text and one more Read reaches
                        // the end element, while an element like <a></a> lands straight on its end
                        // and gets an empty value.
                        if (stringReader.IsEmptyElement)
                        {
                            m_map.Strings[name] = string.Empty;
                        }
                        else if (stringReader.Read())
                        {
                            string value = stringReader.Value;
                            m_map.Strings[name] = value;
                            if (stringReader.NodeType != XmlNodeType.EndElement)
                                stringReader.Read();
                        }
                    }
                }

                if (reader.IsStartElement() && reader.Name == BOOL_TOKEN)
                {
                    boolReader = reader.ReadSubtree();
                    boolReader.Read();
                    while (boolReader.Read())
                    {
                        string name = XmlConvert.DecodeName(boolReader.Name);
                        if (boolReader.Read())
                        {
                            // bool.Parse accepts the true and false text that WriteValue produces.
                            bool value = bool.Parse(boolReader.Value);
                            m_map.Bools[name] = value;
                        }
                        boolReader.Read();
                    }
                }

                if (reader.IsStartElement() && reader.Name == OBJ_TOKEN)
                {
                    objectsReader = reader.ReadSubtree();
                    objectsReader.Read();
                    while (objectsReader.Read())
                    {
                        string name = XmlConvert.DecodeName(objectsReader.Name);
                        if (objectsReader.Read())
                        {
                            SMAP map = null;
                            // NULL text marks a null entry. Otherwise the outer reader sits on the
                            // nested map's start element, so a subtree of it covers exactly that
                            // element, and the child reads the map name with its first Read.
                            if (objectsReader.Value != NULL_TOKEN)
                            {
                                map = new SMAP();
                                FS_SerializerXML ser = new FS_SerializerXML(map, m_stream);
                                ser.reader = reader.ReadSubtree();
                                ser.Read();
                            }

                            m_map.Objects[name] = map;
                        }
                        objectsReader.Read();
                    }
                }
            }
        }

        private void WriteSimpleValues<T>(string name, VMAP<T> values, XmlWriter writer)
        {
            bool startedWriting = false;
            foreach(var item in values.dic)
            {
                // Entries equal to default(T), such as 0, false or a null string, are not written.
                // Reading leaves those keys absent; VMAP lookups still return the default, though
                // ContainsKey becomes false. An empty string is not the default and is kept.
                if(item.Value != null && !item.Value.Equals(default(T)))
                {
                    // The section element is opened only when its first non-default value appears,
                    // so an all-default collection writes no section.
                    if (!startedWriting)
                    {
                        writer.WriteStartElement(name);
                        startedWriting = true;
                    }

                    writer.WriteStartElement(XmlConvert.EncodeName(item.Key));
                    writer.WriteValue(item.Value);
                    writer.WriteEndElement();
                }
            }

            if (startedWriting)
                writer.WriteEndElement();
        }

        public override void Write()
        {
            if (writer == null)
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                settings.Encoding = Encoding.UTF8;
                settings.OmitXmlDeclaration = false;
                settings.ConformanceLevel = ConformanceLevel.Fragment;

                writer = XmlWriter.Create(m_stream, settings);
            }

            // EncodeName escapes characters such as '+', '(' and ')' found in encoded type names,
            // which are not allowed in XML names; Read reverses this with DecodeName.
            writer.WriteStartElement(XmlConvert.EncodeName(m_map.name));

            if (m_map.Ints.dic.Count > 0)
            {
                WriteSimpleValues(INT_TOKEN, m_map.Ints, writer);
            }
            if (m_map.Floats.dic.Count > 0)
            {
                WriteSimpleValues(FLOAT_TOKEN, m_map.Floats, writer);
            }
            if (m_map.Strings.dic.Count > 0)
            {
                WriteSimpleValues(STRING_TOKEN, m_map.Strings, writer);
            }
            if (m_map.Bools.dic.Count > 0)
            {
                WriteSimpleValues(BOOL_TOKEN, m_map.Bools, writer);
            }

            if (m_map.Objects.dic.Count > 0)
            {
                writer.WriteStartElement(OBJ_TOKEN);

                foreach (var item in m_map.Objects.dic)
                {
                    writer.WriteStartElement(XmlConvert.EncodeName(item.Key));

                    if (item.Value != null)
                    {
                        // The child writes its map element inside the key element through the
                        // shared writer, and its own Close is never called.
                        FS_SerializerXML ser = new FS_SerializerXML(item.Value, m_stream);
                        ser.writer = writer;
                        ser.Write();
                    }
                    else
                    {
                        writer.WriteValue(NULL_TOKEN);
                    }

                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }
            
            writer.WriteEndElement();
        }

        /// <summary>
        /// XmlWriter buffers output, so Close on the root is what flushes it; with default settings
        /// the underlying stream is not closed.
        /// </summary>
        public override void Close()
        {
            if (reader != null)
                reader.Close();

            if (writer != null)
                writer.Close();
        }
    }
}
