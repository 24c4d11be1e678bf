/*
 * Stores players through the synchronization service and raises PlayersChanged after each insert,
 * update or delete. Removing a player clears them from lines of original teams and drops their
 * original-team memberships. The player row itself is deleted only when no membership remains.
 * Reads map Queryable.Player rows to models with PlayerMapper, and GetAll hides players who belong
 * only to non-original teams.
 */
using TELTALIA.Models;
using TELTALIA.Models.Queryable;
using Line = TELTALIA.Models.Queryable.Line;
using Microsoft.Data.Sqlite;
using SqliteExtensions.Synchronization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TELTALIA.DataAccess.Repositories
{
    public class PlayerRepository : IPlayerRepository
    {
        TELTALIA.Models.Mappers.PlayerMapper _playerMapper;
        SynchronizationService _syncService;

        /// <summary>
        /// Arguments are (inserted, updated, deleted); each raise sets exactly one of them and
        /// leaves the others null.
        /// </summary>
        public event Action<Models.Player, Models.Player, Models.Player> PlayersChanged;

        public PlayerRepository(SynchronizationService syncService)
        {
            _syncService = syncService;
            _playerMapper = new TELTALIA.Models.Mappers.PlayerMapper();
        }

        /// <summary>
        /// Any existing Id is replaced with a new Guid before mapping, so the caller's model gets
        /// the stored id.
        /// </summary>
        public void Add(TELTALIA.Models.Player player)
        {
            _syncService.ExecuteInTransactionIfAlreadyExists((transaction) =>
            {
                player.Id = Guid.NewGuid();
                TELTALIA.Models.Queryable.Player playerQueryable = _playerMapper.ToQueryable(player);
                _syncService.Insert(playerQueryable);

                // Raised inside the transaction callback, so handlers run before Add returns.
                raisePlayersChanged(player, null, null);
            });
        }

        public void Update(TELTALIA.Models.Player player)
        {
            _syncService.ExecuteInTransactionIfAlreadyExists((transaction) =>
            {
                _syncService.Update(_playerMapper.ToQueryable(player));

                raisePlayersChanged(null, player, null);
            });
        }

        /// <summary>
        /// Only lines and memberships of original teams (id equal to original_team_id) are changed.
        /// Example: a player in one original team and one clone loses the original membership. The
        /// clone membership remains, so the Player row is kept; with no clone membership the row is
        /// deleted.
        /// </summary>
        public void Remove(TELTALIA.Models.Player player)
        {
            _syncService.ExecuteInTransactionIfAlreadyExists((transaction) =>
            {
                var playerQueryable = _playerMapper.ToQueryable(player);

                List<PlayerInTeam> playerInTeam = _syncService.Query<PlayerInTeam>(@"
                    SELECT
                        pit.* 
                    FROM
                        PlayerInTeam pit
                        INNER JOIN Team t ON t.id = pit.team_id
                    WHERE pit.player_id = @playerId AND t.id = t.original_team_id
                    ", new { playerId = playerQueryable.id });

                var linesWithPlayer = _syncService.Query<Line>(@"
                    SELECT l.*
                    FROM
                        Line l
                        INNER JOIN Team t ON t.id = l.team_id
                    WHERE (
                            l.goaltender = @playerId OR l.left_defender = @playerId OR
                            l.right_defender = @playerId OR l.left_wing = @playerId OR
                            l.center = @playerId OR l.right_wing = @playerId
                        ) AND
                        t.id = t.original_team_id", new {playerId = playerQueryable.id});

                // Slots are cleared in memory and then written back in one UpdateMany call.
                updateLinesWhenRemovingPlayer(linesWithPlayer, playerQueryable.id);

                _syncService.UpdateMany(linesWithPlayer);
                _syncService.DeleteMany(playerInTeam);

                // Checks for any membership left after the deletes, which can only be in teams
                // whose id differs from original_team_id.
                var playerInTeams = _syncService.Query<PlayerInTeam>("SELECT pit.* FROM PlayerInTeam pit  WHERE pit.player_id = @playerId LIMIT 1", new { playerId = playerQueryable.id });
                if (playerInTeams.Any() == false)
                    _syncService.Delete(playerQueryable);

                raisePlayersChanged(null, null, player);
            });
        }

        /// <summary>
        /// First throws if no player has this id.
        /// </summary>
        public TELTALIA.Models.Player GetById(Guid id)
        {
            return _syncService.Query<TELTALIA.Models.Queryable.Player>(
                "SELECT * FROM Player WHERE  id = @id",
                new { id = id.ToString() }).Select(x =>
                {
                    return _playerMapper.ToEntity(x);
                }).First();
        }

        /// <summary>
        /// Builds a quoted id list; for two ids the query ends with IN ('id1', 'id2').
        /// </summary>
        public List<Models.Player> GetByIds(List<Guid> ids)
        {
            var stringBuilder = new StringBuilder(100);
            stringBuilder.Append("SELECT * FROM Player WHERE id IN (");
            for (int i = 0; i < ids.Count; i++)
            {
                if (i == 0)
                    stringBuilder.Append("'" + ids[i].ToString() + "'");
                else
                    stringBuilder.Append(", '" + ids[i].ToString() + "'");
            }
            stringBuilder.Append(")");

            return _syncService.Query<TELTALIA.Models.Queryable.Player>(stringBuilder.ToString()).Select(x =>
            {
                return _playerMapper.ToEntity(x);
            }).ToList();
        }

        /// <summary>
        /// A player is listed when they have no membership or at least one membership in an
        /// original team. The subquery finds their ids, and the outer query returns each player
        /// once. Mapping in Select is deferred, so each enumeration builds new model objects.
        /// </summary>
        public IEnumerable<Models.Player> GetAll()
        {
            return _syncService.Query<TELTALIA.Models.Queryable.Player>(@"
                SELECT  p2.*
                FROM
	                Player p2
                WHERE p2.id IN (
					SELECT p.id
					FROM
						Player p
						LEFT JOIN PlayerInTeam pit on pit.player_id = p.id
						LEFT JOIN Team t on t.id = pit.team_id
					WHERE t.id IS NULL OR t.id = t.original_team_id
				)
                ").Select(x =>
                {
                    return _playerMapper.ToEntity(x);
                });
        }

        /// <summary>
        /// Checks each of the six positions separately, so a player placed in two slots of one line
        /// loses both.
        /// </summary>
        private void updateLinesWhenRemovingPlayer(List<Line> lines, string playerId)
        {
            foreach (var line in lines)
            {
                if (line.goaltender == playerId)
                {
                    line.goaltender = null;
                }

                if (line.left_defender == playerId)
                {
                    line.left_defender = null;
                }

                if (line.right_defender == playerId)
                {
                    line.right_defender = null;
                }

                if (line.left_wing == playerId)
                {
                    line.left_wing = null;
                }

                if (line.center == playerId)
                {
                    line.center = null;
                }

                if (line.right_wing == playerId)
                {
                    line.right_wing = null;
                }
            }
        }

        /// <summary>
        /// Shared by Add, Update and Remove so each raise passes its model in the right position.
        /// </summary>
        private void raisePlayersChanged(Models.Player inserted, Models.Player updated, Models.Player deleted)
        {
            this.PlayersChanged?.Invoke(inserted, updated, deleted);
        }
    }
}
