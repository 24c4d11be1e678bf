using System;

namespace TELTALIA.Models
{
    /// <summary>
    /// A player of the roster; UserStatus and ApplicationType tell whether they use the app.
    /// </summary>
    public class Player
    {
        public Guid Id { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public int Number { get; set; }

        public string Position { get; set; }

        public string StickSide { get; set; }

        public int Block { get; set; }

        public string Email { get; set; }

        public string Phone { get; set; }

        public string Notes { get; set; }

        public bool SendInvitation { get; set; }

        public UserStatus UserStatus { get; set; }

        public ApplicationType ApplicationType { get; set; }
    }
}
