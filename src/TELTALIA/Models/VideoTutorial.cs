namespace TELTALIA.Models
{
    /// <summary>
    /// A video that shows how to use the app.
    /// </summary>
    public class VideoTutorial
    {
        public string Title { get; set; }

        public string VideoUrl { get; set; }

        public string ThumbnailUrl { get; set; }

        public string Description { get; set; }

        public string SubtitleUrl { get; set; }

        public string[] Tags { get; set; }
    }
}
