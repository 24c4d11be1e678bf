using System;
using System.Collections.Generic;
using TELTALIA.Models;

namespace TELTALIA.DataAccess
{
    /// <summary>
    /// The teams of the roster, their players and lines, and the copies the calendar makes of them.
    /// </summary>
    public interface ITeamRepository
    {
        IEnumerable<Team> GetAll();
        Team GetById(Guid id);
        void Add(Team team);
        void Remove(Team team);
        Team Clone(Team team);
        IEnumerable<Player> GetAllPlayersInTeam(Team team);
        IEnumerable<Line> GetAllLinesInTeam(Team team);
        void UpdateLinesInTeam(Team team, List<Line> lines);
        void UpdatePlayersInTeam(Team team, List<Player> players);
    }
}
