using System;
using UnityEngine;

namespace Valvalix.Unity
{
    /// <summary>
    /// Shows a field without letting it be edited.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ReadOnlyAttribute : PropertyAttribute { }

    /// <summary>
    /// Indents a field one level.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class IndentAttribute : PropertyAttribute { }

    /// <summary>
    /// Shows a field under another label.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class LabelTextAttribute : PropertyAttribute
    {
        public string text { get; }

        public LabelTextAttribute(string text)
        {
            this.text = text;
        }
    }

    /// <summary>
    /// Shows a serializable field's members inline, without a foldout.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class InlineAttribute : PropertyAttribute { }

    /// <summary>
    /// Offers only the listed values of an enum field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumSubsetAttribute : PropertyAttribute
    {
        public object[] values { get; }

        public EnumSubsetAttribute(params object[] values)
        {
            this.values = values;
        }
    }

    /// <summary>
    /// Lets a field be edited only outside play mode.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class DisableInPlayModeAttribute : PropertyAttribute { }
}
