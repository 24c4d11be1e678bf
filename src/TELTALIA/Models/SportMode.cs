namespace TELTALIA.Models
{
    /// <summary>
    /// The sport the board is drawn for.
    /// </summary>
    public enum SportMode
    {
        IceHockey,
        Inline,
        Ringette
    }
}
