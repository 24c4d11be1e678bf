using System;

namespace TELTALIA.Models.Mappers
{
    /// <summary>
    /// Maps scenes between the model and the database.
    /// </summary>
    public class SceneMapper
    {
        /// <summary>
        /// The id of the scene with this server uid: the uid in hex fills the end of the Guid,
        /// so the same uid always gives the same id (1000 gives 00000000-0000-0000-0000-0000000003e8).
        /// </summary>
        public static Guid UidToId(long uid)
        {
            return new Guid(uid.ToString("x32"));
        }
    }
}
