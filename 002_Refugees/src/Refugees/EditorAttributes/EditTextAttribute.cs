/*
 * Marker without data for a property, applied at most once.
 */
using System;

namespace Refugees.EditorAttributes
{
    [System.AttributeUsage(System.AttributeTargets.Property,
       AllowMultiple = false)]
    public class EditTextAttribute : Attribute
    {
        public EditTextAttribute()
        {
        }
    }
}
