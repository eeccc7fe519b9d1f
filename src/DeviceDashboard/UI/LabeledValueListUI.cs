/*
 * Shows rows of label and value pairs by reusing clones of a hidden template row, with a
 * placeholder visible while no row is filled. Clear hides every row and rewinds the fill index;
 * Add reuses the next pooled row or clones a new one. Show takes either explicit label, tooltip
 * and value triples or a struct. For a struct, it reflects over the public instance fields, turns
 * each field name into a spaced, capitalized label, and turns each value into text, using a
 * field's format string when its type has a ToString(string) overload.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;
using System.Linq;
using System.Reflection;

namespace Valvalix.DeviceDashboard.UI
{
    public class LabeledValueListUI : MonoBehaviour
    {
        public GameObject prefab;
        public GameObject placeholder;

        /// <summary>
        /// Pool of cloned rows; since the last Clear, only the first m_Index rows are active and
        /// filled.
        /// </summary>
        List<GameObject> m_Instances = new List<GameObject> ();
        int m_Index;

        void Awake ()
        {
            // The template is hidden so that only its clones show; clones therefore start inactive
            // and are activated in Add.
            prefab.SetActive (false);
            placeholder.SetActive (true);
        }

        /// <summary>
        /// Matches names made only of capital letters with optional single underscores, such as
        /// MAX_SPEED, and captures each letter run as one word.
        /// </summary>
        static readonly Regex s_UppercaseUnderscoreDelimited = new Regex (@"^(?:([A-Z]+)_?)+$");
        /// <summary>
        /// The pattern is unanchored: an optional m_ prefix is skipped, group 1 takes the leading
        /// word and group 2 captures each following capital-led part, so deviceIDNumber yields
        /// device, I, D and Number.
        /// </summary>
        static readonly Regex s_CamelCase = new Regex (@"(?:m_)?([A-Z]?[a-z]+|[A-Z])([A-Z][a-z]*)*");

        public void Add ((string Label, string Tooltip, string Value) property)
               => Add (property.Label, property.Tooltip, property.Value);

        /// <summary>
        /// Fills the row at m_Index, reusing a pooled instance when one exists and otherwise
        /// cloning the template under the template's own parent.
        /// </summary>
        public void Add (string label, string tooltip, string value)
        {
            GameObject instance;

            if (m_Instances.Count > m_Index)
            {
                instance = m_Instances[m_Index];
            }
            else
            {
                instance = Instantiate (prefab, prefab.transform.parent, false);
                m_Instances.Add (instance);
            }

            // Components are only found in children while the row is active.
            instance.SetActive (true);
            var ui = instance.GetComponentInChildren<LabeledValueUI> ();
            ui.labelText.text = label;
            ui.valueText.text = value;

            // A blank tooltip skips this block, so a reused row keeps whatever Tooltip component
            // and text it already has.
            if (!String.IsNullOrWhiteSpace (tooltip))
            {
                // Reuses a Tooltip found on the row or its children, and otherwise adds one to the
                // row root.
                var component = (instance.GetComponentInChildren<Valvalix.HardwareAPI.Unity.Tooltip> ()
                    ?? instance.AddComponent<Valvalix.HardwareAPI.Unity.Tooltip> ());

                component.text = tooltip;
            }

            ++m_Index;
            placeholder.SetActive (false);
        }

        /// <summary>
        /// Null reads as "null". Otherwise the first public ToString(string) on the field's
        /// declared type is called with the FormatAttribute format, or with null when there is
        /// none. For example, a float holding 3.14159 with format F2 shows 3.14; types without such
        /// an overload use plain string conversion.
        /// </summary>
        string GetValue (FieldInfo field, object boxed)
        {
            var value = field.GetValue (boxed);

            if (value == null)
            {
                return $"null";
            }

            var format = field.GetCustomAttribute<FormatAttribute> ();

            foreach (var method in field.FieldType.GetMethods (BindingFlags.Instance | BindingFlags.Public))
            {
                if (method.Name == "ToString" && method.ReturnType == typeof (string))
                {
                    var parameters = method.GetParameters ();
                    if (parameters.Length == 1 && parameters[0].ParameterType == typeof (string))
                    {
                        return (string)method.Invoke (value, new object[] { format?.format });
                    }
                }
            }

            return $"{value}";
        }

        /// <summary>
        /// The returned words are read lazily from the match and are meaningful only when it
        /// succeeded.
        /// </summary>
        bool IsMatch (Regex pattern, string input, out Match match, out IEnumerable<string> words)
        {
            match = pattern.Match (input);

            // Collects every capture of every group but group 0, the whole match.
            words = match.Groups
                .Where ((g, i) => i > 0)
                .SelectMany (g => g.Captures)
                .Select (c => c.Value);

            return match.Success;
        }

        /// <summary>
        /// Tries the all-caps pattern first and then camel case; if neither matches, the raw field
        /// name is the only word and false is returned.
        /// </summary>
        bool TryGetLabelWords (FieldInfo field, out IEnumerable<string> words)
        {
            var match = default (Match);

            if (IsMatch (s_UppercaseUnderscoreDelimited, field.Name, out match, out words))
            {
                return true;
            }

            if (IsMatch (s_CamelCase, field.Name, out match, out words))
            {
                return true;
            }

            words = new[] { field.Name };
            return false;
        }

        /// <summary>
        /// Only the first character is upper-cased and the rest is kept, so target becomes Target
        /// and MAX stays MAX; empty or one-character words are upper-cased whole.
        /// </summary>
        string Capitalize (string word)
        {
            if (word.Length <= 1)
            {
                return word.ToUpperInvariant ();
            }

            return $"{Char.ToUpperInvariant (word[0])}{word.Substring (1)}";
        }

        /// <summary>
        /// Merges runs of one-letter words so that acronyms stay whole: I, D, Number becomes ID,
        /// Number.
        /// </summary>
        IEnumerable<string> Group (IEnumerable<string> words)
        {
            var concat = string.Empty;

            foreach (var word in words)
            {
                if (word.Length == 1)
                {
                    concat += word;
                }
                else
                {
                    if (concat.Length > 0)
                    {
                        yield return concat;
                        concat = String.Empty;
                    }

                    yield return word;
                }
            }

            if (concat.Length > 0)
            {
                yield return concat;
            }
        }

        /// <summary>
        /// A LabelAttribute takes precedence; otherwise the words are capitalized, grouped and
        /// joined with spaces, so deviceIDNumber becomes Device ID Number and MAX_SPEED becomes MAX
        /// SPEED.
        /// </summary>
        string GetLabel (FieldInfo field)
        {
            var labelAttr = field.GetCustomAttribute<LabelAttribute> ();

            if (labelAttr != null)
            {
                return labelAttr.label;
            }
            else
            {
                if (TryGetLabelWords (field, out var words))
                {
                    words = Group (words.Select (w => Capitalize (w)));
                    return String.Join (' ', words);
                }
                else
                {
                    return field.Name;
                }
            }
        }

        /// <summary>
        /// Hides every pooled row and resets its texts, but keeps the instances for later Add calls
        /// to reuse.
        /// </summary>
        public void Clear ()
        {
            foreach (var go in m_Instances)
            {
                go.SetActive (false);

                // Rows left inactive by an earlier Clear are searched too.
                var ui = go.GetComponentInChildren<LabeledValueUI> (true);
                ui.labelText.text = "Label";
                ui.valueText.text = "Value";
            }

            m_Index = 0;
            placeholder.SetActive (true);
        }

        public void Show (IEnumerable<(string Label, string Tooltip, string Value)> properties)
        {
            Clear ();

            foreach (var property in properties)
            {
                Add (property);
            }
        }

        /// <summary>
        /// Rows follow the order GetFields returns, which is not guaranteed to match declaration
        /// order; reflected rows never carry a tooltip.
        /// </summary>
        public void Show<T> (T data) where T : struct
        {
            Clear ();

            // The struct is boxed once, so every FieldInfo.GetValue call reads from the same copy.
            var boxed = (object)data;
            var type = typeof (T);
            var fields = type.GetFields (BindingFlags.Public | BindingFlags.Instance);

            foreach (var field in fields)
            {
                var value = GetValue (field, boxed);
                var label = GetLabel (field);

                Add (label, default, value);
            }
        }
    }
}
