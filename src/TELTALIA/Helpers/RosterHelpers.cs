using System.Collections.Generic;
using System.Linq;
using TELTALIA.Models;

namespace TELTALIA.Helpers
{
    /// <summary>
    /// Helpers for teams and lineups.
    /// </summary>
    public static class RosterHelpers
    {
        /// <summary>
        /// Every player placed in the lines, once, in line and position order.
        /// </summary>
        public static List<Player> GetPlayersFromLines(IEnumerable<Line> lines)
        {
            return lines
                .SelectMany(x => new[] { x.Goaltender, x.LeftDefender, x.RightDefender, x.LeftWing, x.Center, x.RightWing })
                .Where(x => x != null)
                .GroupBy(x => x.Id)
                .Select(x => x.First())
                .ToList();
        }
    }
}
