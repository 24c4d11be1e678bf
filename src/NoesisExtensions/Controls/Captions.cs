/*
 * Parses a WebVTT/SRT-style subtitle stream into an ordered list of caption spans and tracks which
 * span is current for a playback position. LoadSrtFromMemory splits the text into blocks separated
 * by blank lines with GetVttSubTitleParts. It reads each block's timecode line through
 * TryParseTimecodeLine and ParseVttTimecode, and keeps blocks that have both a timecode and text.
 * The cues are turned into back-to-back CaptionTrack spans, with empty spans filling gaps, and
 * handed to the constructor, which checks their ordering. Callers then move the current index with
 * Seek and read Current; that index is the only state that changes after construction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace NoesisExtensions.Controls
{
    public class Captions
    {
        /// <summary>
        /// Separators tried when splitting a timecode line; a line counts as a timecode only if
        /// splitting yields exactly two pieces.
        /// </summary>
        private static readonly string[] _delimiters = { "-->", "- >", "->" };

        /// <summary>
        /// Index into _captionTrack of the span returned by Current. Seek searches outward from its
        /// present value, so seeks to nearby times scan few entries.
        /// </summary>
        private int _currentTrackIndex;
        private List<CaptionTrack> _captionTrack;

        public CaptionTrack Current
        {
            get { return _captionTrack[_currentTrackIndex]; }
        }

        /// <summary>
        /// Requires a non-empty list whose first span starts at 0 and whose FromTime values
        /// strictly increase. Together these let CurrentTrackContainsTime and Seek treat the spans
        /// as contiguous, covering every time from 0 upward. An empty list fails at the first index
        /// access. The list is kept by reference, not copied.
        /// </summary>
        public Captions(List<CaptionTrack> captionTrack)
        {
            if (captionTrack[0].FromTime != 0)
            {
                throw new ArgumentException();
            }

            for (int i = 1; i < captionTrack.Count; ++i)
            {
                if (captionTrack[i].FromTime <= captionTrack[i - 1].FromTime)
                {
                    throw new ArgumentException();
                }
            }

            _captionTrack = captionTrack;
            _currentTrackIndex = 0;
        }

        /// <summary>
        /// Span i covers [FromTime(i), FromTime(i+1)), while the last span covers everything from
        /// its own FromTime onward. Example with starts 0, 1000 and 3000 and current index 1: time
        /// 2999 gives true, while 3000 and 999 give false.
        /// </summary>
        public bool CurrentTrackContainsTime(long time)
        {
            if (_currentTrackIndex == _captionTrack.Count - 1 && _captionTrack[_currentTrackIndex].FromTime <= time)
            {
                return true;
            }
            if (_currentTrackIndex == _captionTrack.Count - 1 && _captionTrack[_currentTrackIndex].FromTime > time)
            {
                return false;
            }
            if (_captionTrack[_currentTrackIndex].FromTime <= time && _captionTrack[_currentTrackIndex + 1].FromTime > time)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Seconds are truncated to whole milliseconds before the check, so 1.2345 s is tested as
        /// 1234 ms.
        /// </summary>
        public bool CurrentTrackContainsTimeInSeconds(double time)
        {
            return CurrentTrackContainsTime(timeInSecondsToMiliseconds(time));
        }

        /// <summary>
        /// Does nothing when the current span already holds the time; otherwise it searches
        /// backward or forward from the current index. A negative time finds no span in the
        /// backward scan and leaves the index unchanged.
        /// </summary>
        public void Seek(long time)
        {
            if (CurrentTrackContainsTime(time))
            {
                return;
            }
            if (time < _captionTrack[_currentTrackIndex].FromTime)
            {
                // Going down, the first span whose start is at or before the time is the right
                // one, because every later span starts after the time.
                for (int i = _currentTrackIndex - 1; i >= 0; i--)
                {
                    if (_captionTrack[i].FromTime <= time)
                    {
                        _currentTrackIndex = i;
                        return;
                    }
                }
                return;
            }
            if (time >= _captionTrack[_currentTrackIndex].FromTime)
            {
                // Example with starts 0, 1000 and 3000, current index 0: time 2000 stops at i = 1
                // because 3000 > 2000, giving index 1. Time 3500 finds no later start above it,
                // and reaching i = Count - 2 selects the last span, index 2.
                for (int i = _currentTrackIndex; i < _captionTrack.Count - 1; i++)
                {
                    if (_captionTrack[i + 1].FromTime > time)
                    {
                        _currentTrackIndex = i;
                        return;
                    }
                    else if (i == _captionTrack.Count - 2)
                    {
                        _currentTrackIndex = _captionTrack.Count - 1;
                        return;
                    }
                }
            }
        }

        public void Seek(double time)
        {
            Seek(timeInSecondsToMiliseconds(time));
        }

        /// <summary>
        /// The cast truncates toward zero, so 2.0009 s becomes 2000 ms.
        /// </summary>
        private long timeInSecondsToMiliseconds(double time)
        {
            return (long)(time * 1000);
        }

        /// <summary>
        /// The stream must be readable and seekable; it is rewound to 0 and read with encoding
        /// detection from a byte order mark. A FormatException means no non-blank block was found,
        /// and an ArgumentException means no block had both a timecode and text.
        /// </summary>
        public static Captions LoadSrtFromMemory(Stream vttStream)
        {
            if (!vttStream.CanRead || !vttStream.CanSeek)
            {
                throw new ArgumentException(string.Format("Stream must be seekable and readable in a subtitles parser. Operation interrupted; isSeekable: {0} - isReadable: {1}", vttStream.CanSeek, vttStream.CanRead));
            }
            vttStream.Position = 0;
            StreamReader reader = new StreamReader(vttStream, true);
            List<SubtitleItem> subtileItems = new List<SubtitleItem>();
            List<string> subtitleParts = GetVttSubTitleParts(reader).ToList();
            if (subtitleParts.Any())
            {
                foreach (string subTitlePart in subtitleParts)
                {
                    // Blocks were built with AppendLine, which ends lines with
                    // Environment.NewLine, so splitting on that same string recovers the lines.
                    // Lines are trimmed, and empty ones are dropped.
                    List<string> lines = subTitlePart.Split(new string[] { Environment.NewLine }, StringSplitOptions.None).Select(s => s.Trim()).Where(l => !string.IsNullOrEmpty(l)).ToList();
                    SubtitleItem subtitleItem = new SubtitleItem();
                    foreach (string line in lines)
                    {
                        // Until a timecode has been stored, each line is tried as one; lines
                        // without a delimiter, such as a header or a cue number, fail the split
                        // and are discarded. Once start or end is nonzero, every remaining line is
                        // treated as caption text.
                        if (subtitleItem.StartTime == 0 && subtitleItem.EndTime == 0)
                        {
                            int startTc;
                            int endTc;
                            if (TryParseTimecodeLine(line, out startTc, out endTc))
                            {
                                subtitleItem.StartTime = startTc;
                                subtitleItem.EndTime = endTc;
                            }
                        }
                        else
                        {
                            subtitleItem.Lines.Add(line);
                        }
                    }
                    // Only cues that received a timecode and at least one text line are kept.
                    if (subtitleItem.StartTime != 0 || subtitleItem.EndTime != 0)
                    {
                        if (subtitleItem.Lines.Any())
                        {
                            subtileItems.Add(subtitleItem);
                        }
                    }
                }
                if (subtileItems.Any())
                {
                    List<CaptionTrack> tracks = new List<CaptionTrack>();
                    // The constructor requires a span at time 0, so a blank leading span is added
                    // when the first cue starts later.
                    if (subtileItems[0].StartTime > 0)
                    {
                        tracks.Add(new CaptionTrack() { FromTime = 0 });
                    }
                    // Example: cues 1000–2500 "A" and 3000–4000 "B" give spans at 0 (no text),
                    // 1000 "A", 2500 (no text), 3000 "B" and 4000 (no text). Gap spans leave
                    // Content null, and multi-line cues are joined with "\n".
                    for (int i = 0; i < subtileItems.Count - 1; ++i)
                    {
                        SubtitleItem item = subtileItems[i];
                        tracks.Add(new CaptionTrack() { Content = string.Join("\n", item.Lines.ToArray()), FromTime = item.StartTime });
                        if (item.EndTime < subtileItems[i + 1].StartTime)
                        {
                            tracks.Add(new CaptionTrack() { FromTime = item.EndTime });
                        }
                    }
                    var item1 = subtileItems[subtileItems.Count - 1];
                    tracks.Add(new CaptionTrack() { Content = string.Join("\n", item1.Lines.ToArray()), FromTime = item1.StartTime });
                    // A closing blank span starts at the last cue's end. Because the constructor
                    // demands strictly increasing starts, a last cue whose end is not after its
                    // start makes construction throw. The same happens with cues whose starts do
                    // not increase.
                    tracks.Add(new CaptionTrack() { FromTime = item1.EndTime });
                    return new Captions(tracks);
                }
                else
                {
                    throw new ArgumentException("Stream is not in a valid VTT format");
                }
            }
            else
            {
                throw new FormatException("Parsing as VTT returned no VTT part.");
            }
        }

        /// <summary>
        /// Accumulates lines and yields the block at each blank or whitespace-only line, with
        /// trailing whitespace trimmed. Runs of blank lines yield nothing extra. The final block,
        /// if any, is yielded without trimming; its trailing newline is later removed by the
        /// empty-line filter.
        /// </summary>
        private static IEnumerable<string> GetVttSubTitleParts(TextReader reader)
        {
            string sLine;
            StringBuilder textBuilder = new StringBuilder();
            while ((sLine = reader.ReadLine()) != null)
            {
                if (string.IsNullOrEmpty(sLine.Trim()))
                {
                    string part = textBuilder.ToString().TrimEnd();
                    if (!string.IsNullOrEmpty(part))
                    {
                        yield return part;
                    }
                    textBuilder = new StringBuilder();
                }
                else
                {
                    textBuilder.AppendLine(sLine);
                }
            }
            if (textBuilder.Length > 0)
            {
                yield return textBuilder.ToString();
            }
        }

        /// <summary>
        /// The split only decides whether the line is a timecode line. Once there are two pieces,
        /// it returns true even if a half fails to parse; that half then comes back as -1.
        /// </summary>
        private static bool TryParseTimecodeLine(string line, out int startTc, out int endTc)
        {
            string[] temp = line.Split(_delimiters, StringSplitOptions.None);
            if (temp.Length != 2)
            {
                startTc = -1;
                endTc = -1;
                return false;
            }
            startTc = ParseVttTimecode(temp[0]);
            endTc = ParseVttTimecode(temp[1]);
            return true;
        }

        /// <summary>
        /// Example: "00:01:02,500" matches the first pattern and becomes "00:01:02.500", which is
        /// 62500 ms. "01:02.500" matches only the second pattern, gets an hours prefix, and also
        /// gives 62500. Text around the timecode, such as cue settings, is ignored by the match.
        /// The result is -1 when neither pattern matches or TimeSpan parsing fails.
        /// </summary>
        private static int ParseVttTimecode(string s)
        {
            string result = string.Empty;
            //Parsing classic VTT timecode
            Match match = Regex.Match(s, @"[0-9]+:[0-9]+:[0-9]+[,\.][0-9]+");
            if (match.Success)
            {
                result = match.Value;
            }
            else
            {
                //Parsing "inversed" timecode
                match = Regex.Match(s, @"[0-9]+:[0-9]+[,\.][0-9]+");
                if (match.Success)
                {
                    result = "00:" + match.Value;
                }
            }
            if (!string.IsNullOrEmpty(result))
            {
                result = result.Replace(',', '.');
                TimeSpan timecode;
                if (TimeSpan.TryParse(result, out timecode))
                {
                    return (int)timecode.TotalMilliseconds;
                }
            }
            return -1;
        }

        /// <summary>
        /// One parsed cue: start and end in milliseconds, where 0 for both means no timecode has
        /// been stored yet during parsing, plus its text lines.
        /// </summary>
        public class SubtitleItem
        {
            public int StartTime { get; set; }
            public int EndTime { get; set; }
            public List<string> Lines { get; set; }

            public SubtitleItem()
            {
                Lines = new List<string>();
            }
        }
    }
}
