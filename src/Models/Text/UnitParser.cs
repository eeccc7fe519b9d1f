/*
 * Base for unit-name parsers that look text up in a dictionary filled by subclasses.
 */
using System;
using System.Collections.Generic;

namespace Valvalix.Models.Text
{
    public abstract class UnitParser<TUnit> : TextParser<TUnit>
    {
        protected readonly Dictionary<string, TUnit> m_Lookup;

        public UnitParser()
        {
            m_Lookup = new Dictionary<string, TUnit>();
        }

        public override bool TryParse(string text)
        {
            Clear();

            // The key is lowercased with the invariant culture, so dictionary keys must be stored
            // lowercase; "M" and "m" then both find "m".
            if(m_Lookup.TryGetValue(text.ToLowerInvariant(), out TUnit unit))
            {
                m_Output = unit;
                return true;
            }

            m_Output = default(TUnit);
            return false;
        }
    }
}
