using System;

namespace TELTALIA.Models.Mappers
{
    /// <summary>
    /// Maps teams between the model and the database.
    /// </summary>
    public class TeamMapper
    {
        public Team ToEntity(Queryable.Team row)
        {
            return new Team()
            {
                Id = new Guid(row.id),
                Name = row.name
            };
        }
    }
}
