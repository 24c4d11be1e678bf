using System;

namespace SqliteExtensions.Synchronization
{
    /// <summary>
    /// A deferred action stored in the AsyncAction table and executed later.
    /// </summary>
    public class AsyncAction
    {
        /// <summary>
        /// The id of the async action
        /// </summary>
        [SimpleOrm.AutoIncrementPrimaryKey]
        public long Id { get; set; }
        /// <summary>
        /// The type of the async action
        /// </summary>
        public Type ActionType { get; set; }
        /// <summary>
        /// The parameters of the async action
        /// </summary>
        public object Data { get; set; }
    }
}
