using System;
using System.Collections.Generic;

namespace TELTALIA.Models.Mappers
{
    /// <summary>
    /// Maps lines between the model and the database; a position holds the id of its player.
    /// </summary>
    public class LineMapper
    {
        public Queryable.Line ToQueryable(Line line, Guid? teamId)
        {
            return new Queryable.Line()
            {
                id = line.Id.ToString(),
                team_id = teamId?.ToString(),
                name = line.Name,
                color = line.Color.ToString(),
                goaltender = line.Goaltender?.Id.ToString(),
                left_defender = line.LeftDefender?.Id.ToString(),
                right_defender = line.RightDefender?.Id.ToString(),
                left_wing = line.LeftWing?.Id.ToString(),
                center = line.Center?.Id.ToString(),
                right_wing = line.RightWing?.Id.ToString()
            };
        }

        /// <summary>
        /// The players are looked up by id among the given ones; an unknown id leaves the position empty.
        /// </summary>
        public Line ToEntity(Queryable.Line row, IDictionary<string, Player> players)
        {
            return new Line()
            {
                Id = new Guid(row.id),
                Name = row.name,
                Color = Enum.TryParse(row.color, out LineColor color) ? color : LineColor.Red,
                Goaltender = find(players, row.goaltender),
                LeftDefender = find(players, row.left_defender),
                RightDefender = find(players, row.right_defender),
                LeftWing = find(players, row.left_wing),
                Center = find(players, row.center),
                RightWing = find(players, row.right_wing)
            };
        }

        private static Player find(IDictionary<string, Player> players, string id)
        {
            return id != null && players.TryGetValue(id, out var player) ? player : null;
        }
    }
}
