/*
 * Writes a Color as one XML element with r, g, b and a attributes, and reads colours back from
 * element attributes.
 */
using UnityEngine;
using System.Xml;

namespace Refugees.Common.Types
{
    /// <summary>
    /// Color Serializer
    /// </summary>
    public static class ColorSerializer
    {
        /// <summary>
        /// The element is opened and closed here, so the writer must be at a point where a child
        /// element is allowed.
        /// </summary>
        public static void WriteColor(string name, Color color, XmlWriter writer)
        {
            writer.WriteStartElement(name);
            writer.WriteAttributeFast("r", color.r);
            writer.WriteAttributeFast("g", color.g);
            writer.WriteAttributeFast("b", color.b);
            writer.WriteAttributeFast("a", color.a);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads to the end of the reader, and each element it meets starts a fresh colour, so the
        /// output is the last element's colour. With no element the output stays the default
        /// colour. A missing attribute leaves that channel at 0, so an element without a gives a
        /// fully transparent colour.
        /// </summary>
        public static void ReadColor(XmlReader reader, out Color color)
        {
            color = new Color();

            while (reader.Read())
            {
                if (reader.NodeType != XmlNodeType.Element)
                    continue;

                Color c = new Color();

                XmlReader colorReader = reader.ReadSubtree();

                while (colorReader.Read())
                {
                    if (colorReader.MoveToAttribute("r"))
                        c.r = float.Parse(reader.Value);

                    if (colorReader.MoveToAttribute("g"))
                        c.g = float.Parse(reader.Value);

                    if (colorReader.MoveToAttribute("b"))
                        c.b = float.Parse(reader.Value);

                    if (colorReader.MoveToAttribute("a"))
                        c.a = float.Parse(reader.Value);
                }

                color = c;
            }
        }
    }
}
