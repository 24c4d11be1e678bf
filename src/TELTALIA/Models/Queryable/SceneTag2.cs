namespace TELTALIA.Models.Queryable
{
    /// <summary>
    /// A row of SceneTag2, the link of a scene to a Tag2 by the tag's name.
    /// </summary>
    public class SceneTag2
    {
        public string scene_id { get; set; }
        public string tag_name { get; set; }
    }
}
