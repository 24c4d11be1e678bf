namespace TELTALIA.Services
{
    /// <summary>
    /// How the last synchronization ended.
    /// </summary>
    public enum SynchronizationState
    {
        None,
        CompletedSucesfully,
        CompletedWithErrors
    }
}
