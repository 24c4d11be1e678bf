namespace TELTALIA.Models
{
    /// <summary>
    /// An organisation (club or association) with a portal.
    /// </summary>
    public class Organisation
    {
    }
}
