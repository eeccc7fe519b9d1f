/*
 * Compares header-type arrays by content rather than by reference, so that paths of header types
 * can serve as dictionary keys. Each array is turned into its codes, joined by dashes. Both
 * equality and the hash come from that string.
 */
using System.Collections.Generic;
using System.Linq;

namespace Valvalix.HardwareAPI.Protocol
{
    internal class HeaderTypeArrayComparer : IEqualityComparer<HeaderType[]>
    {
        /// <summary>
        /// Each code is written as four uppercase hex digits, so codes 10 and 3 give "000A-0003".
        /// Names and tags play no part in the comparison.
        /// </summary>
        public string GetGeaderTypeString( HeaderType[] obj) => string.Join("-", obj.Select(x => string.Format("{0:X4}", x.code)));

        public bool Equals( HeaderType[] x, HeaderType[] y )
        {
            string s1 = GetGeaderTypeString(x);
            string s2 = GetGeaderTypeString(y);

            return s1 == s2;
        }

        public int GetHashCode( HeaderType[] obj )
        {
            return GetGeaderTypeString(obj).GetHashCode();
        }
    }
}
