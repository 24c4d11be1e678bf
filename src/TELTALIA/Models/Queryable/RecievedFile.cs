namespace TELTALIA.Models.Queryable
{
    /// <summary>
    /// A row of RecievedFile; the dates are unix times in seconds, and active = 0 hides the file.
    /// </summary>
    public class RecievedFile
    {
        public string id { get; set; }
        public string sent_from_email { get; set; }
        public long sent_from_id { get; set; }
        public string message { get; set; }
        public string file_name { get; set; }
        public long sent_date { get; set; }
        public long recieved_date { get; set; }
        public long expiration_date { get; set; }
        public string file_type { get; set; }
        public string scene_id { get; set; }
        public int active { get; set; }
    }
}
