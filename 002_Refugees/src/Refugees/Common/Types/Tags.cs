/*
 * Holds an ordered array of Tag objects that is rebuilt on every add or remove rather than resized
 * in place. Lookups compare the wrapped strings. XML uses a values element with one tag element
 * per entry carrying a value attribute, and FastSerialization stores the array as a serialization
 * list. Copy builds new Tag objects, so the copy shares none with the source.
 */
using System.Collections.Generic;
using System.Linq;
using FastSerialization;
using Refugees.Data;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using Refugees.EditorAttributes;
using Refugees.Common.Abstract;

namespace Refugees.Common.Types
{
    public class Tags : IFSSerializable, IXmlSerializable
    {
        public Tags()
        {
            this.values = new Tag[0];
        }

        public Tags(params Tag[] tags)
        {
            this.values = tags;
        }

        [EditInEditor]
        public Tag[] values
        {
            get;
            set;
        }

        /// <summary>
        /// Copies into a new array one longer and appends at the end; duplicates are kept, and
        /// values must be non-null.
        /// </summary>
        public void AddTag(Tag tag)
        {
            Tag[] oldValues = this.values;

            this.values = new Tag[oldValues.Length + 1];

            for (int i = 0; i < oldValues.Length; i++)
                this.values[i] = oldValues[i];
            this.values[this.values.Length - 1] = tag;
        }

        public void RemoveTag(Tag tag)
        {
            if (this.values == null || this.values.Length == 0)
                return;

            int pos = -1;
            for (int i = 0; i < this.values.Length; i++)
            {
                // Uses Tag's == operator, so a null argument never matches and only the first
                // equal value is removed, e.g. [a, b, a] minus a gives [b, a].
                if (this.values[i] == tag)
                {
                    pos = i;
                    break;
                }
            }

            if (pos < 0)
                return;

            Tag[] old = this.values;

            this.values = new Tag[old.Length - 1];

            int j = 0;
            int k = 0;
            // Copies every element except the one at pos, with k trailing j by one after the skip.
            while (j < old.Length)
            {
                if (j == pos)
                {
                    j++;
                    continue;
                }
                this.values[k++] = old[j++];
            }
        }

        public bool Contains(string value)
        {
            for (int i = 0; i < this.values.Length; i++)
                if (this.values[i].value == value)
                    return true;

            return false;
        }

        /// <summary>
        /// The argument must be non-null because its value is read directly.
        /// </summary>
        public bool Contains(Tag value)
        {
            for (int i = 0; i < this.values.Length; i++)
                if (this.values[i].value == value.value)
                    return true;

            return false;
        }

        // ------------[ IXmlSerializable ]-----------
        public XmlSchema GetSchema()
        {
            return null;
        }



        public void ReadXml(XmlReader reader)
        {
            reader.MoveToContent();
            XmlReader own = reader.ReadSubtree();
            // The values array is replaced only when a values element is found; otherwise the
            // current tags stay.
            while (own.Read())
            {
                if (own.Name == "values")
                {
                    XmlReader r = own.ReadSubtree();

                    List<Tag> lst = new List<Tag>();
                    while (r.ReadToFollowing("tag"))
                    {
                        XmlReader r2 = r.ReadSubtree();
                     
                        // Walks the tag's subtree until a node with a value attribute is found; a
                        // tag without one adds nothing.
                        while (r2.Read())
                        {
                            if (r2.MoveToAttribute("value"))
                            {
                                lst.Add(new Tag(r2.Value));
                                break;
                            }
                        }
                    }

                    this.values = lst.ToArray();
                }
            }
            // Closing the subtree reader leaves reader on the end tag of this element, and the
            // extra Read moves past it for the caller.
            own.Close();
            reader.Read();
        }

        public void WriteXml(XmlWriter writer)
        {
            // A null array writes no element, so reading it back keeps whatever values the target
            // already had.
            if (this.values != null)
            {
                writer.WriteStartElement("values");

                for (int i = 0; i < this.values.Length; i++)
                {
                    writer.WriteStartElement("tag");
                    writer.WriteAttributeFast("value", this.values[i].value);
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }
        }

        // ------------ Serialization -----------
        public void OnSerialize(SMAP map)
        {
            map.name = FS_Utility.GetFastSerializationTypeName(this.GetType());
            map.Objects["values"] = FS_Utility.ToFS_SerializationList(this.values).ToMap();
        }

        public void OnDeserialize(SMAP map)
        {
            this.values = FS_Utility.GetObjAs<FS_SerializationList<Tag>>(map, "values").ToArray();
        }

        public Tags Copy()
        {
            Tags tags = new Tags();

            foreach (Tag value in values)
            {
                tags.AddTag(new Tag(value.value));
            }

            return tags;
        }

    }
}
