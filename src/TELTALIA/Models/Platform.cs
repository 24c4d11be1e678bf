namespace TELTALIA.Models
{
    /// <summary>
    /// The platform the app runs on.
    /// </summary>
    public enum Platform
    {
        Android,
        iOs,
        Mac,
        Windows
    }
}
