/*
 * Marks a field with a format string, kept in the readonly format field for code that reads the
 * attribute through reflection.
 */
using System;

namespace Valvalix.DeviceDashboard.UI
{
    [AttributeUsage(AttributeTargets.Field)]
    public class FormatAttribute : Attribute
    {
        public readonly string format;

        public FormatAttribute(string format)
        {
            this.format = format;
        }
    }
}
