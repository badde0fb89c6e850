// Stands in for SubtitlesParser's SubParser: reads a SubRip (.srt) file into its cues.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace SubtitlesParser.Classes.Parsers
{
    public class SubParser
    {
        const string Arrow = "-->";

        // Cues are separated by blank lines: an optional index line, "hh:mm:ss,mmm --> hh:mm:ss,mmm", then the text lines.
        public List<SubtitleItem> ParseStream(Stream stream)
        {
            List<SubtitleItem> items = new List<SubtitleItem>();
            SubtitleItem current = null;
            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8, true, 1024, true))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    line = line.TrimEnd();
                    if (line.Length == 0)
                    {
                        current = null;
                    }
                    else if (current == null && line.Contains(Arrow))
                    {
                        string[] times = line.Split(new[] { Arrow }, StringSplitOptions.None);
                        current = new SubtitleItem { StartTime = ParseTime(times[0]), EndTime = ParseTime(times[1]) };
                        items.Add(current);
                    }
                    else if (current != null)
                    {
                        current.Lines.Add(line);
                    }
                }
            }
            if (items.Count == 0)
            {
                throw new FormatException("Parsing as srt returned no srt part.");
            }
            return items;
        }

        static int ParseTime(string text)
        {
            // Only the first word counts: SubRip allows position settings after the end time.
            string[] parts = text.Trim().Split(' ')[0].Split(':', ',', '.');
            if (parts.Length != 4)
            {
                throw new FormatException("Bad SubRip time: " + text);
            }
            int[] n = Array.ConvertAll(parts, p => int.Parse(p, CultureInfo.InvariantCulture));
            return ((n[0] * 60 + n[1]) * 60 + n[2]) * 1000 + n[3];
        }
    }
}
