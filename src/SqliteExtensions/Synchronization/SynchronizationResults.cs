/*
 * Holds a synchronization run's outcome together with its log counts in each direction.
 */
namespace SqliteExtensions.Synchronization
{
    public class SynchronizationResults
    {
        public SynchronizationResult Result { get; set; }
        public long IncomingLogCount { get; set; }
        public long OutgoingLogCount { get; set; }

        public bool HadIncomingData()
        {
            // True only for a successful run that received at least one log; a failed run with
            // IncomingLogCount 5 still gives false.
            return IncomingLogCount > 0 && Result == SynchronizationResult.Succesfull;
        }
    }
}
