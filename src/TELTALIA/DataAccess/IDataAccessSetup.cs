using SqliteExtensions;

namespace TELTALIA.DataAccess
{
    /// <summary>
    /// Sets up the signed-in user's database.
    /// </summary>
    public interface IDataAccessSetup
    {
        /// <summary>
        /// The connection provider of the user's database, brought up to date by the migration
        /// scripts before it is returned.
        /// </summary>
        IDatabaseConnectionProvider Setup();
    }
}
