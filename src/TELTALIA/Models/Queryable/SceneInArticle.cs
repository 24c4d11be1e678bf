namespace TELTALIA.Models.Queryable
{
    /// <summary>
    /// A row of the view SceneInArticle: an article whose package holds the scene.
    /// </summary>
    public class SceneInArticle
    {
        public string scene_id { get; set; }
        public string article_name { get; set; }
        public string article_id { get; set; }
    }
}
