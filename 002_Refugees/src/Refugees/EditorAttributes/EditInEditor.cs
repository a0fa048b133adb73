/*
 * Marker without data for classes, properties and fields, applied at most once per target.
 */
using System;

namespace Refugees.EditorAttributes
{
    [System.AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Property | System.AttributeTargets.Field,
       AllowMultiple = false)]
    public class EditInEditor : Attribute
    {
        public EditInEditor()
        {
        }
    }
}
