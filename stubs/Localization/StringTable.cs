// Stand-in for Unity Localization's UnityEngine.Localization.Tables.StringTable (one locale's strings of a table).
using System.Collections.Generic;

namespace UnityEngine.Localization.Tables
{
    public class StringTableEntry
    {
        public StringTableEntry(string key, string value) { Key = key; LocalizedValue = value; }
        /// <summary>
        /// Key is stored on the entry here; Unity's entries take it from the table's shared data.
        /// </summary>
        public string Key { get; }
        public string LocalizedValue { get; }
    }

    public class StringTable
    {
        private readonly List<StringTableEntry> entries = new List<StringTableEntry>();
        internal StringTable(IEnumerable<StringTableEntry> values) { entries.AddRange(values); }
        public ICollection<StringTableEntry> Values => entries;
    }
}
