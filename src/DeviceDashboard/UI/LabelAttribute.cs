/*
 * Marks a field with a display label, kept in the readonly label field for code that reads the
 * attribute through reflection.
 */
using System;

namespace Valvalix.DeviceDashboard.UI
{
    [AttributeUsage(AttributeTargets.Field)]
    public class LabelAttribute : Attribute
    {
        public readonly string label;

        public LabelAttribute(string label)
        {
            this.label = label;
        }
    }
}
