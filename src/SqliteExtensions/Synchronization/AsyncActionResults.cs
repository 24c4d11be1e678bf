/*
 * Pairs an async action's result with any extra data its callback supplied.
 */
namespace SqliteExtensions.Synchronization
{
    public class AsyncActionResults
    {
        public AsyncActionResult Result { get; set; }

        public object AdditionalData { get; set; }
    }
}
