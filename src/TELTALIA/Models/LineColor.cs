namespace TELTALIA.Models
{
    /// <summary>
    /// The colour of a line of the lineup.
    /// </summary>
    public enum LineColor
    {
        Red,
        Green,
        Yellow,
        Blue,
        Grey,
        White
    }
}
