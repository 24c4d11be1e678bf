/*
 * Serves a fixed set of colours from one static list shared by every instance, with no database
 * access. GetById searches that list by Id, and GetAll returns it whole.
 */
using System.Collections.Generic;
using System.Linq;
using TELTALIA.Models;

namespace TELTALIA.DataAccess.Repositories
{
    /// <summary>
    /// The built-in background colours (their table was dropped by migration 64).
    /// </summary>
    public class BackgroundColorRepository : IBackgroundColorRepository
    {
        /// <summary>
        /// Each colour's channels are floats, and its Id is the key GetById matches.
        /// </summary>
        private static readonly List<AppBackgroundColor> _colors = new List<AppBackgroundColor>()
        {
            new AppBackgroundColor() { Id = 1, R = 0.878f, G = 0.922f, B = 0.965f },
            new AppBackgroundColor() { Id = 2, R = 0.886f, G = 0.945f, B = 0.886f },
            new AppBackgroundColor() { Id = 3, R = 0.973f, G = 0.945f, B = 0.863f },
            new AppBackgroundColor() { Id = 4, R = 0.953f, G = 0.894f, B = 0.894f },
            new AppBackgroundColor() { Id = 5, R = 0.298f, G = 0.298f, B = 0.298f }
        };

        /// <summary>
        /// Null for an unknown id.
        /// </summary>
        public AppBackgroundColor GetById(int id)
        {
            return _colors.FirstOrDefault(x => x.Id == id);
        }

        public IEnumerable<AppBackgroundColor> GetAll()
        {
            // The shared static list itself is handed out, not a copy.
            return _colors;
        }
    }
}
