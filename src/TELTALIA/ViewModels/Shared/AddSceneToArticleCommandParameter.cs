using TELTALIA.Models;

namespace TELTALIA.ViewModels.Shared
{
    /// <summary>
    /// A scene dropped on a portal package: the argument of AddSceneToArticleCommand.
    /// </summary>
    public class AddSceneToArticleCommandParameter
    {
        public Scene Scene { get; set; }
        public ArticleItemViewModel ArticleItem { get; set; }
    }
}
