/*
 * Carries one Scene row as plain settable properties with no logic. The ratings, flags, is_hidden
 * and is_edited are stored as ints, and organisation_uid is nullable so a scene with no
 * organisation reads as null.
 */
namespace TELTALIA.Models.Queryable
{
    /// <summary>
    /// A row of Scene. The ids of its files point to FileContent rows.
    /// </summary>
    public class Scene
    {
        public string id { get; set; }
        public string name { get; set; }
        public string owner { get; set; }
        public string description { get; set; }
        public string keypoints { get; set; }
        public int fitness { get; set; }
        public int technics { get; set; }
        public int tactics { get; set; }
        public int fun { get; set; }
        public int defense { get; set; }
        public int offense { get; set; }
        public int goalie { get; set; }
        public string type { get; set; }
        public int flags { get; set; }
        public string preview_id { get; set; }
        public string file_id { get; set; }
        public string audio_comment_id { get; set; }
        public int is_hidden { get; set; }
        public int is_edited { get; set; }
        public string animation_id { get; set; }
        /// <summary>
        /// Nullable to match the int? OrganisationUid of the model Scene, so a missing organisation
        /// stays null instead of becoming 0.
        /// </summary>
        public int? organisation_uid { get; set; }
    }
}
