namespace TELTALIA.Models.Queryable
{
    /// <summary>
    /// A row of SceneTag, the link of a scene to a Tag.
    /// </summary>
    public class SceneTag
    {
        public string scene_id { get; set; }
        public string tag_id { get; set; }
    }
}
