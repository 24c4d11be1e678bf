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
    }
}
