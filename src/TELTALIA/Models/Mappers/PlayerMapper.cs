/*
 * Converts players to and from Player rows. Strings are copied unchanged, the two enums are stored
 * as their integer values and SendInvitation as 0 or 1.
 */
using System;

namespace TELTALIA.Models.Mappers
{
    /// <summary>
    /// Maps players between the model and the database.
    /// </summary>
    public class PlayerMapper
    {
        public Queryable.Player ToQueryable(Player player)
        {
            // ApplicationType and UserStatus are written as numbers, so renumbering members of
            // those enums changes the meaning of rows already stored.
            return new Queryable.Player()
            {
                id = player.Id.ToString(),
                first_name = player.FirstName,
                last_name = player.LastName,
                player_number = player.Number,
                block = player.Block,
                stickside = player.StickSide,
                position = player.Position,
                email = player.Email,
                phone = player.Phone,
                notes = player.Notes,
                application_type = (int)player.ApplicationType,
                send_invitation = player.SendInvitation ? 1 : 0,
                user_status = (int)player.UserStatus
            };
        }

        public Player ToEntity(Queryable.Player row)
        {
            // Number and Block come from nullable columns and fall back to 0. The casts back to
            // the enums do not check the stored integer, so an unknown value becomes an enum value
            // with no named member.
            return new Player()
            {
                Id = new Guid(row.id),
                FirstName = row.first_name,
                LastName = row.last_name,
                Number = row.player_number ?? 0,
                Block = row.block ?? 0,
                StickSide = row.stickside,
                Position = row.position,
                Email = row.email,
                Phone = row.phone,
                Notes = row.notes,
                ApplicationType = (ApplicationType)row.application_type,
                SendInvitation = row.send_invitation != 0,
                UserStatus = (UserStatus)row.user_status
            };
        }
    }
}
