namespace TELTALIA.Models.Queryable
{
    /// <summary>
    /// A row of the view SceneinPackageBrowse: a scene with its place and length in a package.
    /// </summary>
    public class SceneinPackageBrowse : Scene
    {
        public string scene_id { get; set; }
        public string package_id { get; set; }
        public int inner_order { get; set; }
        public int minutes { get; set; }
    }
}
