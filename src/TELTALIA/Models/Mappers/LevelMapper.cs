/*
 * Converts levels to and from Level rows. The id goes through its Guid string form, and each flag
 * is stored as 0 or 1 and read back as true for any non-zero value.
 */
using System;

namespace TELTALIA.Models.Mappers
{
    /// <summary>
    /// Maps levels between the model and the database.
    /// </summary>
    public class LevelMapper
    {
        public Level ToEntity(Queryable.Level row)
        {
            return new Level()
            {
                Id = new Guid(row.id),
                Name = row.name,
                CanBeRenamed = row.can_be_renamed != 0,
                CanBeRemoved = row.can_be_removed != 0
            };
        }

        public Queryable.Level ToQueryable(Level level)
        {
            return new Queryable.Level()
            {
                id = level.Id.ToString(),
                name = level.Name,
                can_be_renamed = level.CanBeRenamed ? 1 : 0,
                can_be_removed = level.CanBeRemoved ? 1 : 0
            };
        }
    }
}
