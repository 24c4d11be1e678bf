namespace TELTALIA.Models.Queryable
{
    /// <summary>
    /// A row of SceneInPackage, the link of a scene to a package with its place and length.
    /// </summary>
    public class SceneInPackage
    {
        public string scene_id { get; set; }
        public string package_id { get; set; }
        public int minutes { get; set; }
        public int inner_order { get; set; }
        public string additional_scene_description { get; set; }
    }
}
