/*
 * Holds one caption span: the time it starts at and the text shown from that time on.
 */
namespace NoesisExtensions.Controls
{
    public class CaptionTrack
    {
        public long FromTime { get; set; }

        public string Content { get; set; }
    }
}
