/*
 * Marks a property, at most once, with a Type and a flag telling whether it refers to a library
 * resource, both fixed at construction.
 */
using System;
using Refugees.Common;

namespace Refugees.EditorAttributes
{
    [System.AttributeUsage(System.AttributeTargets.Property,
       AllowMultiple = false)]
    public class AssetPathAttribute : Attribute
    {
        public AssetPathAttribute(Type type, bool libraryResource = false)
        {
            this.type = type;
            this.IsLibraryResource = libraryResource;
        }

        public Type type { get; private set; }
        public bool IsLibraryResource { get; private set; }
    }
}
