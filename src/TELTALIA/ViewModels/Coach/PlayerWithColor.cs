using TELTALIA.Models;

namespace TELTALIA.ViewModels.Coach
{
    /// <summary>
    /// A player dragged in the lineups, with the colour of the line being edited, so the drag box
    /// can be drawn in that colour.
    /// </summary>
    public class PlayerWithColor : Player
    {
        public LineColor Color { get; private set; }

        public PlayerWithColor(Player player, LineColor color)
        {
            Id = player.Id;
            FirstName = player.FirstName;
            LastName = player.LastName;
            Number = player.Number;
            Position = player.Position;
            StickSide = player.StickSide;
            Block = player.Block;
            Phone = player.Phone;
            Color = color;
        }
    }
}
