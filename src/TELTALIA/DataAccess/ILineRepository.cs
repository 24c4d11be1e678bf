using System.Collections.Generic;
using TELTALIA.Models;

namespace TELTALIA.DataAccess
{
    /// <summary>
    /// The lines of the lineups; ITeamRepository.UpdateLinesInTeam gives them to a team.
    /// </summary>
    public interface ILineRepository
    {
        void Add(List<Line> lines);
        void Remove(IEnumerable<Line> lines);
    }
}
