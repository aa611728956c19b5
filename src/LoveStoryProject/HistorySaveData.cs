/*
 * Serialisable set of keys that have already been read, used for read-state checks.
 */
using System;
using System.Collections.Generic;

namespace LoveStoryProject
{
    [Serializable]
    public class HistorySaveData
    {
        public HashSet<string> readKeys = new HashSet<string>();
    }
}
