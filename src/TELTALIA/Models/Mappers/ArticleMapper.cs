using System;

namespace TELTALIA.Models.Mappers
{
    /// <summary>
    /// Maps articles between the model and the database.
    /// </summary>
    public class ArticleMapper
    {
        /// <summary>
        /// The id of the article with this server uid. It is the id PackageMapper gives the same uid,
        /// because an article and the package downloaded for it share one id.
        /// </summary>
        public static Guid UidToId(long uid)
        {
            return new Guid(uid.ToString("x32"));
        }
    }
}
