/*
 * Describes a header kind by its name, a one-byte code and a read-only list of distinct tags, all
 * fixed at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valvalix.IO;

namespace Valvalix.HardwareAPI.Protocol
{
    public class HeaderType
    {
        public IReadOnlyList<string> tags { get; }
        public readonly string name;
        public readonly byte code;

        public HeaderType(string name, byte code, IEnumerable<string> tags)
        {
            // Duplicates are caught by comparing distinct and total counts, so tags "a", "b", "a"
            // give 2 against 3 and throw.
            if (tags.Distinct().Count() != tags.Count())
            {
                throw new ArgumentException("Tags must be unique.");
            }

            this.name = name;
            this.code = code;
            this.tags = new List<string>(tags).AsReadOnly();
        }
    }
}
