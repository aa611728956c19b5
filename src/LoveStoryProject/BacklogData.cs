/*
 * Holds one backlog line: the speaker name, the text and an optional voice file name.
 */
using System;

namespace LoveStoryProject
{
    [Serializable]
    public class BacklogData
    {
        public string Name { get; set; }

        public string Text { get; set; }

        public string VoiceFileName { get; set; }
    }
}
