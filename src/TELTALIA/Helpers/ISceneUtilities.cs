using TELTALIA.Models;

namespace TELTALIA.Helpers
{
    /// <summary>
    /// The "about this scene" text shown beside a scene: one "LABEL: value" line per detail.
    /// </summary>
    public interface ISceneUtilities
    {
        string AboutScene(Scene scene);
        string AboutSceneWithoutLevelsAndTags(Scene scene);
    }
}
