using System.Collections.Generic;
using TELTALIA.Models;

namespace TELTALIA.DataAccess
{
    /// <summary>
    /// The background colours the user can choose from, by id (0 is the default and is not stored).
    /// </summary>
    public interface IBackgroundColorRepository
    {
        AppBackgroundColor GetById(int id);
        IEnumerable<AppBackgroundColor> GetAll();
    }
}
