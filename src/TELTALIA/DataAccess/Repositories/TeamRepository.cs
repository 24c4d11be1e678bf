using System;
using System.Collections.Generic;
using System.Linq;
using SqliteExtensions.Synchronization;
using TELTALIA.Models;
using TELTALIA.Models.Mappers;
using LineQueryable = TELTALIA.Models.Queryable.Line;
using PlayerInTeamQueryable = TELTALIA.Models.Queryable.PlayerInTeam;
using TeamQueryable = TELTALIA.Models.Queryable.Team;

namespace TELTALIA.DataAccess.Repositories
{
    /// <summary>
    /// Stores teams in Team, their players in PlayerInTeam and their lines in Line. An original team
    /// has original_team_id = id; a copy made for the calendar keeps the id of its original.
    /// </summary>
    public class TeamRepository : ITeamRepository
    {
        private readonly SynchronizationService _syncService;
        private readonly TeamMapper _teamMapper;
        private readonly PlayerMapper _playerMapper;
        private readonly LineMapper _lineMapper;

        public TeamRepository(SynchronizationService syncService)
        {
            _syncService = syncService;
            _teamMapper = new TeamMapper();
            _playerMapper = new PlayerMapper();
            _lineMapper = new LineMapper();
        }

        /// <summary>
        /// The original teams, without the calendar's copies.
        /// </summary>
        public IEnumerable<Team> GetAll()
        {
            return _syncService.Query<TeamQueryable>("SELECT * FROM Team WHERE id = original_team_id ORDER BY rowid")
                .Select(x => _teamMapper.ToEntity(x)).ToList();
        }

        public Team GetById(Guid id)
        {
            return _syncService.Query<TeamQueryable>("SELECT * FROM Team WHERE id = @id", new { id = id.ToString() })
                .Select(x => _teamMapper.ToEntity(x)).FirstOrDefault();
        }

        public void Add(Team team)
        {
            team.Id = Guid.NewGuid();
            _syncService.Insert(new TeamQueryable() { id = team.Id.ToString(), name = team.Name, original_team_id = team.Id.ToString() });
        }

        /// <summary>
        /// Removes the team with its memberships and lines; the players stay.
        /// </summary>
        public void Remove(Team team)
        {
            var id = team.Id.ToString();
            _syncService.ExecuteInTransactionIfAlreadyExists((transaction) =>
            {
                _syncService.DeleteMany(_syncService.Query<PlayerInTeamQueryable>("SELECT * FROM PlayerInTeam WHERE team_id = @id", new { id = id }));
                _syncService.DeleteMany(_syncService.Query<LineQueryable>("SELECT * FROM Line WHERE team_id = @id", new { id = id }));
                _syncService.DeleteMany(_syncService.Query<TeamQueryable>("SELECT * FROM Team WHERE id = @id", new { id = id }));
            });
        }

        /// <summary>
        /// A copy of the team under a new id with the same players and copies of its lines; it keeps
        /// the original team's id.
        /// </summary>
        public Team Clone(Team team)
        {
            var oldId = team.Id.ToString();
            var row = _syncService.Query<TeamQueryable>("SELECT * FROM Team WHERE id = @id", new { id = oldId }).First();
            row.id = Guid.NewGuid().ToString();
            _syncService.ExecuteInTransactionIfAlreadyExists((transaction) =>
            {
                _syncService.Insert(row);
                var memberships = _syncService.Query<PlayerInTeamQueryable>("SELECT * FROM PlayerInTeam WHERE team_id = @id", new { id = oldId });
                memberships.ForEach(x => x.team_id = row.id);
                _syncService.InsertMany(memberships);
                var lines = _syncService.Query<LineQueryable>("SELECT * FROM Line WHERE team_id = @id ORDER BY rowid", new { id = oldId });
                lines.ForEach(x =>
                {
                    x.id = Guid.NewGuid().ToString();
                    x.team_id = row.id;
                });
                _syncService.InsertMany(lines);
            });
            return _teamMapper.ToEntity(row);
        }

        public IEnumerable<Player> GetAllPlayersInTeam(Team team)
        {
            return _syncService.Query<Models.Queryable.Player>(
                "SELECT p.* FROM Player p INNER JOIN PlayerInTeam pit ON pit.player_id = p.id WHERE pit.team_id = @id",
                new { id = team.Id.ToString() }).Select(x => _playerMapper.ToEntity(x)).ToList();
        }

        /// <summary>
        /// The team's lines in the order they were made, with their players.
        /// </summary>
        public IEnumerable<Line> GetAllLinesInTeam(Team team)
        {
            var players = _syncService.Query<Models.Queryable.Player>("SELECT * FROM Player")
                .ToDictionary(x => x.id, x => _playerMapper.ToEntity(x), StringComparer.OrdinalIgnoreCase);
            return _syncService.Query<LineQueryable>("SELECT * FROM Line WHERE team_id = @id ORDER BY rowid", new { id = team.Id.ToString() })
                .Select(x => _lineMapper.ToEntity(x, players)).ToList();
        }

        /// <summary>
        /// Writes the lines, players and colours included, as lines of the team.
        /// </summary>
        public void UpdateLinesInTeam(Team team, List<Line> lines)
        {
            _syncService.UpdateMany(lines.Select(x => _lineMapper.ToQueryable(x, team.Id)).ToList());
        }

        /// <summary>
        /// Makes the given players the team's players: memberships of others are removed, the
        /// missing ones added, and the kept ones left as they are.
        /// </summary>
        public void UpdatePlayersInTeam(Team team, List<Player> players)
        {
            var id = team.Id.ToString();
            _syncService.ExecuteInTransactionIfAlreadyExists((transaction) =>
            {
                var memberships = _syncService.Query<PlayerInTeamQueryable>("SELECT * FROM PlayerInTeam WHERE team_id = @id", new { id = id });
                _syncService.DeleteMany(memberships.Where(x => !players.Any(p => p.Id == Guid.Parse(x.player_id))).ToList());
                _syncService.InsertMany(players.Where(p => !memberships.Any(x => p.Id == Guid.Parse(x.player_id)))
                    .Select(p => new PlayerInTeamQueryable() { player_id = p.Id.ToString(), team_id = id }).ToList());
            });
        }
    }
}
