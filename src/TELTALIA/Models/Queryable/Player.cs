/*
 * Holds one Player row as plain settable properties, one per column, with no logic; player_number
 * and block are nullable, so a row that leaves them empty reads as null rather than 0.
 */
namespace TELTALIA.Models.Queryable
{
    /// <summary>
    /// A row of Player.
    /// </summary>
    public class Player
    {
        public string id { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        /// <summary>
        /// Nullable, so a player without a number is told apart from one whose number is 0.
        /// </summary>
        public int? player_number { get; set; }
        public int? block { get; set; }
        public string stickside { get; set; }
        public string position { get; set; }
        public string email { get; set; }
        public string phone { get; set; }
        public int application_type { get; set; }
        public int send_invitation { get; set; }
        public int user_status { get; set; }
        public string notes { get; set; }
    }
}
