// Stands in for SubtitlesParser's SubtitleItem: one cue of a subtitle file.
using System.Collections.Generic;

namespace SubtitlesParser.Classes
{
    public class SubtitleItem
    {
        // Start and end of the cue, in milliseconds from the start of the video.
        public int StartTime { get; set; }

        public int EndTime { get; set; }

        public List<string> Lines { get; set; } = new List<string>();
    }
}
