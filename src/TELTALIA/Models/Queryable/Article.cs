namespace TELTALIA.Models.Queryable
{
    /// <summary>
    /// A row of Article. Its id is the id of the package downloaded for it; created and
    /// last_updated are unix times.
    /// </summary>
    public class Article
    {
        public string id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public string thumbnail_url { get; set; }
        public string preview_url { get; set; }
        public string levels { get; set; }
        public int animation_count { get; set; }
        public int picture_count { get; set; }
        public int video_count { get; set; }
        public long created { get; set; }
        public long last_updated { get; set; }
        public int bought { get; set; }
        public double price { get; set; }
        public string package_id { get; set; }
        public int organisation_uid { get; set; }
        public int? group_id { get; set; }
    }
}
