using System;

namespace TELTALIA.Models.Mappers
{
    /// <summary>
    /// Maps packages between the model and the database.
    /// </summary>
    public class PackageMapper
    {
        /// <summary>
        /// The id of the package with this server uid: the uid in hex fills the end of the Guid,
        /// so the same uid always gives the same id (1000 gives 00000000-0000-0000-0000-0000000003e8).
        /// </summary>
        public static Guid UidToId(long uid)
        {
            return new Guid(uid.ToString("x32"));
        }

        /// <summary>
        /// The server uid an id was made from by UidToId, or 0 for a local package.
        /// </summary>
        public static long IdToUid(Guid id)
        {
            return SceneMapper.IdToUid(id);
        }

        public Package ToEntity(Queryable.Package row)
        {
            return fill(new Package(), row);
        }

        /// <summary>
        /// Writes the package's own fields into a row; its group and team stay as they are.
        /// </summary>
        public Queryable.Package ToQueryable(Package package, Queryable.Package row)
        {
            row.id = package.Id.ToString();
            row.name = package.Name;
            row.description = package.Description;
            row.keypoints = package.Keypoints;
            row.package_type = package.Type.ToString();
            return row;
        }

        protected T fill<T>(T package, Queryable.Package row) where T : Package
        {
            package.Id = new Guid(row.id);
            package.Uid = IdToUid(package.Id);
            package.Name = row.name;
            package.Description = row.description;
            package.Keypoints = row.keypoints;
            package.Type = Enum.TryParse(row.package_type, out PackageType type) ? type : PackageType.Single;
            return package;
        }
    }
}
