/*
 * Contract for storing the roster's players: add, update, remove and list them, with a change
 * event carrying three players.
 */
using System;
using System.Collections.Generic;
using TELTALIA.Models;

namespace TELTALIA.DataAccess
{
    /// <summary>
    /// The players of the roster.
    /// </summary>
    public interface IPlayerRepository
    {
        event Action<Player, Player, Player> PlayersChanged;

        void Add(Player player);
        void Update(Player player);
        void Remove(Player player);
        IEnumerable<Player> GetAll();
    }
}
