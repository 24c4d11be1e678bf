namespace NoesisExtensions.Controls
{
    /// <summary>
    /// Where the video player stands with its current URL.
    /// </summary>
    public enum VideoStatus
    {
        UrlNotSet,
        Preparing,
        Prepared,
    }
}
