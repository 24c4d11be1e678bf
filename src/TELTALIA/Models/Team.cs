using System;
using System.Collections.Generic;

namespace TELTALIA.Models
{
    /// <summary>
    /// A team of the roster. Players and Lineup are filled on demand (or come from an archive).
    /// </summary>
    public class Team
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public List<Player> Players { get; set; }

        public List<Line> Lineup { get; set; }
    }
}
