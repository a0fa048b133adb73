/*
 * Wraps a single string value as a tag, with implicit conversions to and from string. The == and
 * != operators compare the wrapped strings, Equals compares hash codes, and serialization stores
 * the value together with the type name.
 */
using System;
using FastSerialization;
using Refugees.Data;
using System.Xml.Serialization;
using System.Xml.Schema;
using Refugees.EditorAttributes;
using Refugees.Common.Abstract;

namespace Refugees.Common.Types
{
    public class Tag : IFSSerializable
    {
        public Tag()
        { }

        public Tag(string value)
        {
            this.value = value;
        }

        [EditInEditor]
        public string value
        {
            get;
            set;
        }

        public bool IsEmpty()
        {
            return string.IsNullOrEmpty(this.value);
        }

        public override bool Equals(object obj)
        {
            // A null argument counts as equal only when this tag's value is null or empty.
            if (obj == null)
                return string.IsNullOrEmpty(this.value);
            // Compares hash codes only, so a plain string with the same text, e.g. "wood", also
            // counts as equal because its hash is the string hash used below.
            int otherHash = obj.GetHashCode();

            return this.GetHashCode() == otherHash;
        }

        public override int GetHashCode()
        {
            // Requires value to be non-null, since the string's own hash is returned.
            return this.value.GetHashCode();
        }

        public override string ToString()
        {
            return this.value;
        }

        // ------------ Serialization -----------
        public void OnSerialize(SMAP map)
        {
            map.name = FS_Utility.GetFastSerializationTypeName(this.GetType());
            map.Strings["value"] = this.value;
        }

        public void OnDeserialize(SMAP map)
        {
            this.value = map.Strings["value"];
        }

        public static bool operator ==(Tag t1, Tag t2)
        {
            // Either side null gives false, so two null tags are not equal under ==, and for two
            // nulls != also returns false.
            if (System.Object.Equals(t1, null) == true)
                return false;

            if (System.Object.Equals(t2, null) == true)
                return false;

            return t1.value == t2.value;
        }

        public static bool operator !=(Tag t1, Tag t2)
        {
            // If both are null, return false.
            if (System.Object.Equals(t1, null) && System.Object.Equals(t2, null))
                return false;
            if (!System.Object.Equals(t1, null) && System.Object.Equals(t2, null))
                return true;
            if (System.Object.Equals(t1, null) && !System.Object.Equals(t2, null))
                return true;

            return t1.value != t2.value;
        }

        public static implicit operator Tag(string value)
        {
            return new Tag(value);
        }

        public static implicit operator string(Tag tag)
        {
            // A null tag converts to an empty string, not to null.
            if (System.Object.ReferenceEquals(tag, null))
                return string.Empty;
            return tag.value;
        }
    }
}
