namespace TELTALIA.Models.Queryable
{
    /// <summary>
    /// A row of SceneLevel, the link of a scene to a level.
    /// </summary>
    public class SceneLevel
    {
        public string scene_id { get; set; }
        public string level_id { get; set; }
    }
}
