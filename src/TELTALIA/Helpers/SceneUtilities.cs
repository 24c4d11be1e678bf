/*
 * Builds a scene's detail text as a series of "LABEL: value" lines, each ending in a newline, with
 * the label looked up by translation key and upper-cased. AboutScene starts from the text that
 * AboutSceneWithoutLevelsAndTags returns and appends levels and tags, so both share one line
 * writer and one order.
 */
using System.Linq;
using System.Text;
using GALLANIX.Localization;
using TELTALIA.Models;

namespace TELTALIA.Helpers
{
    /// <summary>
    /// Writes the scene details with the same labels as the drill PDF: description, keypoints,
    /// the least number of players, then levels and tags.
    /// </summary>
    public class SceneUtilities : ISceneUtilities
    {
        private readonly Localizator _localizator;

        public SceneUtilities(Localizator localizator)
        {
            _localizator = localizator;
        }

        public string AboutScene(Scene scene)
        {
            var sb = new StringBuilder(AboutSceneWithoutLevelsAndTags(scene));
            // Level names and tags are joined with ", "; an empty list still writes its label,
            // with nothing after the colon.
            appendLine(sb, "Levels_Text", string.Join(", ", scene.Levels.Select(x => x.Name)));
            appendLine(sb, "Tags_Text", string.Join(", ", scene.Tags));
            return sb.ToString();
        }

        public string AboutSceneWithoutLevelsAndTags(Scene scene)
        {
            var sb = new StringBuilder();
            appendLine(sb, "PDF_Description_Text", scene.Description);
            appendLine(sb, "PDF_Keypoints_Text", scene.Keypoints);
            // Example: 4 offense, 3 defense and 1 goalie give "4 / 3 / 1".
            appendLine(sb, "Min_Number_Of_Players_Text", $"{scene.Players.Offense} / {scene.Players.Defense} / {scene.Players.Goalie}");
            return sb.ToString();
        }

        private void appendLine(StringBuilder sb, string labelKey, string value)
        {
            // Lines end in "\n" rather than Environment.NewLine, and ToUpper without arguments
            // uses the current culture.
            sb.Append($"{_localizator.GetTranslationByKey(labelKey).ToUpper()}: {value}\n");
        }
    }
}
