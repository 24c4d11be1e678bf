/*
 * Feeds SRT text to Captions.LoadSrtFromMemory and checks the current segment after each Seek. A
 * double seeks in seconds and a long in milliseconds. Times between cues or after the last one
 * give a segment with null content, and a body without timecodes throws.
 */
using System.IO;
using System.Text;
using NoesisExtensions.Controls;
using Xunit;

namespace TELTALIA.Tests
{
    /// <summary>
    /// The video player's subtitles: an SRT body becomes timed caption segments.
    /// </summary>
    public class CaptionsTests
    {
        private static Captions Load(string srt)
        {
            return Captions.LoadSrtFromMemory(new MemoryStream(Encoding.UTF8.GetBytes(srt)));
        }

        [Fact]
        public void SrtCuesBecomeSegmentsWithGapsAndSeekFindsThem()
        {
            // There are two cues, 1–2 s and 3–4.5 s; the second one's two text lines stay joined
            // by "\n".
            var captions = Load("1\n00:00:01,000 --> 00:00:02,000\nFirst\n\n2\n00:00:03,000 --> 00:00:04,500\nSecond\nline\n");

            Assert.Null(captions.Current.Content);
            captions.Seek(1.5);
            Assert.Equal("First", captions.Current.Content);
            captions.Seek(2500L);
            Assert.Null(captions.Current.Content);
            captions.Seek(3.2);
            Assert.Equal("Second\nline", captions.Current.Content);
            captions.Seek(10000L);
            Assert.Null(captions.Current.Content);
            // Seeking back to exactly 1000 ms finds the first cue, so a cue's start time lies
            // inside it and seeks may go backwards.
            captions.Seek(1000L);
            Assert.Equal("First", captions.Current.Content);
        }

        [Fact]
        public void BodyWithoutCuesIsRefused()
        {
            Assert.Throws<System.ArgumentException>(() => Load("just text\nwithout timecodes\n"));
        }
    }
}
