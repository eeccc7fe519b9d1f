/*
 * Splits text on one separator character and requires the token count to fall between min and max.
 * It then parses each token with the element parser into a read-only list. Clear runs at the start
 * of every parse, replaces or empties the backing list, and points the output at a read-only view
 * of that list.
 */
using System.Collections.Generic;
using System;

namespace Valvalix.Models.Text
{
    public class ListParser<T> : TextParser<IReadOnlyList<T>>
    {
        private List<T> m_Elements;
        private readonly IParser<string, T> m_ListElementParser;
        private readonly char m_Separator;
        private readonly int m_Min;
        private readonly int m_Max;
        private readonly bool m_ReuseList;
        private readonly bool m_Trim;

        public ListParser(IParser<string, T> listElementParser, int min, int max, char separator, bool reuseList = false, bool trim = false)
        {
            m_ListElementParser = listElementParser;
            m_Separator = separator;
            m_Min = min;
            m_Max = max;
            m_ReuseList = reuseList;
            m_Trim = trim;
        }

        public override bool TryParse(string value)
        {
            Clear();

            // Split keeps empty tokens, so an empty string counts as one token and "1,,2" split on
            // ',' gives three.
            var tokens = value.Split(m_Separator);

            if(tokens.Length < m_Min || tokens.Length > m_Max)
            {
                return false;
            }

            for (int i = 0; i < tokens.Length; i++)
            {
                // An element parser that is also Faultable is handed to AddFrom on both success
                // and failure, before its result is kept or the list is emptied.
                if(m_ListElementParser.TryParse(m_Trim ? tokens[i].Trim() : tokens[i]))
                {
                    if(m_ListElementParser is Faultable faultable)
                    {
                        AddFrom(faultable);
                    }
                    m_Elements.Add(m_ListElementParser.output);
                }
                else
                {
                    if (m_ListElementParser is Faultable faultable)
                    {
                        AddFrom(faultable);
                    }
                    m_Elements.Clear();
                    return false;
                }
            }

            return true;
        }

        public override void Clear()
        {
            base.Clear();

            // With reuseList, output from an earlier parse is a view over the same list and
            // changes when the next parse runs. Otherwise, each parse gets a fresh list.
            if(m_Elements == null || !m_ReuseList)
            {
                m_Elements = new List<T>(m_Max);
            }
            else
            {
                m_Elements.Clear();
            }

            m_Output = m_Elements.AsReadOnly();
        }
    }
}
