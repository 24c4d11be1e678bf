/*
 * Synchronizes a local SQLite change log with a server and forwards entity writes to a repository
 * that records them. Synchronize empties four staging tables and downloads server logs into
 * IncomingLog. It copies local logs newer than the last sync into OutgoingLog, merges both through
 * ILogMerge, then applies the merged incoming logs and sync-flagged migration scripts in one
 * transaction. Afterwards it uploads the merged outgoing logs, records a SynchronizationLog row
 * and runs queued async actions with retries. The newest SynchronizationLog row is the shared
 * bookmark: its LocalLogId and ServerLogId decide what is sent and requested next, and callbacks
 * and events are all routed through ICallbackExecution.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SqliteExtensions.DataMigration;
using Microsoft.Data.Sqlite;
using SqliteExtensions.Logging;
using SqliteExtensions.Utilities;
using Microsoft.Extensions.Logging;
using SqliteExtensions;
using System.Diagnostics;
using SqliteExtensions.SimpleOrm;

namespace SqliteExtensions.Synchronization 
{
    /// <summary>
    /// Holds two connections. The background synchronization task and its helpers use
    /// _syncDatabaseConnection, while HasUnsynchronizedChanges, CheckForServerChanges, GetSyncInfo
    /// and GetChangesOnServerCount use _mainThreadDatabaseConnection.
    /// </summary>
    public class SynchronizationService
    {
        /// <summary>
        /// Raised with ChangesSource.Server by CheckForServerChanges and with whatever source the
        /// repository reports for its own NewChanges; always dispatched through _callbackExecution.
        /// </summary>
        public event Action<ChangesSource> NewChanges;
        /// <summary>
        /// Raised once for each queued async action whose result is Succes, with that action's
        /// deserialized data object.
        /// </summary>
        public event Action<object> AsyncActionCompleted;
        /// <summary>
        /// Raised only at the end of the async-action phase, after onCompleted has been handed to
        /// _callbackExecution; the failure paths in Synchronize never raise it.
        /// </summary>
        public event Action<SynchronizationResults> SynchronizationCompleted;

        public bool SynchronizationInProgress
        {
            // The flag is an int so it can be set with Interlocked.Exchange; 1 means a run has
            // started and SynchronizationFinished has not yet reset it.
            get => _synchronizationInProgress == 1;
        }

        private readonly ILogger<SynchronizationService> _logger;

        private readonly SqliteConnection _syncDatabaseConnection;
        private readonly SqliteConnection _mainThreadDatabaseConnection;
        /// <summary>
        /// Used for the awaitable GetLogs and UploadLogs calls and the HasChangesOnServer callback;
        /// the raw _serverConnector is used only for GetChangesOnServerCount.
        /// </summary>
        private readonly AsyncServerConnectorWrapper _serverConectorWrapper;
        private readonly IServerConnector _serverConnector;
        private readonly ILogMerge _logMerge;
        private readonly IJsonSerializer _jsonSerializer;
        private readonly IDataMigrator _dataMigrator;
        private readonly ICallbackExecution _callbackExecution;
        /// <summary>
        /// Keyed by the action data type T given to RegisterAsyncAction. GetWrapperForAction
        /// indexes it with the type read back from the AsyncAction table, so a stored action whose
        /// type has no registration throws KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<Type, AsyncActionWrapper> _registeredActions;

        /// <summary>
        /// Set from onProgress at the start of Synchronize and cleared by SynchronizationFinished;
        /// SynchronizationStateChanged reads it inside the dispatched lambda.
        /// </summary>
        private Action<SynchronizationStep, object> _progressDuringSynchronization;
        /// <summary>
        /// Page size for ApplyLogs, so at most this many log rows are materialized at once.
        /// </summary>
        private const int maxNumberOfLogsInMemory = 1000;
        /// <summary>
        /// Set by the CheckForServerChanges callback and cleared only after a run completes its
        /// async-action phase; while true, HasUnsynchronizedChanges returns true without querying.
        /// </summary>
        private bool _hasChangesOnServer = false;
        private int _synchronizationInProgress = 0; // Used for Interlocked
        
        /// <summary>
        /// Backs the public Insert/Update/Delete/Query/BeginTransaction members at the end of the
        /// class; its NewChanges event is forwarded through RaiseNewChanges.
        /// </summary>
        private readonly SynchronizationDataRepository _synchronizationDataRepository;

        /// <summary>
        /// Convenience overload: null logMerge and null callbackExecution select LogMerge and
        /// DefaultCallbackExecution in the full constructor.
        /// </summary>
        public SynchronizationService
        (
            ILogger<SynchronizationService> logger,
            IDatabaseConnectionProvider dataConnectionProvider,
            IServerConnector serverConnector,
            IJsonSerializer jsonSerializer,
            IDataMigrator dataMigrator
        ) : this(logger, dataConnectionProvider, serverConnector, jsonSerializer, dataMigrator, null, null) { }

        public SynchronizationService
        (
            ILogger<SynchronizationService> logger,
            IDatabaseConnectionProvider dataConnectionProvider,
            IServerConnector serverConnector,
            IJsonSerializer jsonSerializer,
            IDataMigrator dataMigrator,
            ICallbackExecution callbackExecution
        ) : this(logger, dataConnectionProvider, serverConnector, jsonSerializer, dataMigrator, null, callbackExecution) { }

        /// <summary>
        /// Full constructor; every other overload ends here. The only work it does against the
        /// database is asking the provider for two connections.
        /// </summary>
        public SynchronizationService
        (
            ILogger<SynchronizationService> logger,
            IDatabaseConnectionProvider dataConnectionProvider,
            IServerConnector serverConnector,
            IJsonSerializer jsonSerializer,
            IDataMigrator dataMigrator,
            ILogMerge logMerge,
            ICallbackExecution callbackExecution
        ) {
            _logger = logger;
            _serverConnector = serverConnector;
            _serverConectorWrapper = new AsyncServerConnectorWrapper(serverConnector);
            _jsonSerializer = jsonSerializer;
            _dataMigrator = dataMigrator;
            // A null callbackExecution falls back to DefaultCallbackExecution, so every later
            // _callbackExecution.Execute call has a target.
            _callbackExecution = callbackExecution ?? new DefaultCallbackExecution();

            if (logMerge == null)
            {
                _logMerge = new LogMerge();
            }
            else
            {
                _logMerge = logMerge;
            }

            _registeredActions = new Dictionary<Type, AsyncActionWrapper>();

            // The provider is asked twice, once for the sync task's connection and once for the
            // caller-thread connection.
            _syncDatabaseConnection = dataConnectionProvider.GetDatabaseConnection();
            _mainThreadDatabaseConnection = dataConnectionProvider.GetDatabaseConnection();
            _synchronizationDataRepository = new SynchronizationDataRepository(dataConnectionProvider, jsonSerializer);
            // Subscribing here routes repository-reported changes to this service's NewChanges via
            // _callbackExecution.
            _synchronizationDataRepository.NewChanges += RaiseNewChanges;
        }

        /// <summary>
        /// True if a server change was flagged, if any Log row is newer than the last synced local
        /// log, or if any async action is still queued.
        /// </summary>
        public bool HasUnsynchronizedChanges()
        {
            if (_hasChangesOnServer) return true;

            long numberOfUnsynchronizedLogs = 0;
            long numberOfUnsynchronizedActions = 0;

            using (SqliteCommand command = _mainThreadDatabaseConnection.CreateCommand())
            {
                // When SynchronizationLog is empty, or its LocalLogId matches no Log row, the
                // subquery yields NULL; since OrderNumber > NULL is never true, the count is then
                // 0.
                command.CommandText = @"SELECT COUNT(*) FROM Log WHERE OrderNumber > (
                    SELECT l.OrderNumber
                    FROM SynchronizationLog sl
                    INNER JOIN Log l ON l.Id = sl.LocalLogId
                    ORDER BY sl.Id DESC LIMIT 1
                )";
                numberOfUnsynchronizedLogs = (long) command.ExecuteScalar();

                // Every row left in AsyncAction is one that has not yet executed successfully, so
                // any row counts as unsynchronized.
                command.CommandText = @"SELECT COUNT(*) FROM AsyncAction";
                numberOfUnsynchronizedActions = (long) command.ExecuteScalar();
            }

            if (numberOfUnsynchronizedLogs > 0) return true;
            if (numberOfUnsynchronizedActions > 0) return true;

            return false;
        }

        public void CheckForServerChanges()
        {
            // Captured before the server call so the callback can tell whether a synchronization
            // has moved the bookmark in the meantime.
            var lastLogId = GetServerLogId();

            _serverConectorWrapper.HasChangesOnServer(lastLogId, hasChanges =>
            {
                // The callback may arrive later. It flags changes only if the connection is still
                // open, the latest ServerLogId is unchanged, the server reported changes and none
                // were flagged yet, so NewChanges(Server) fires at most once until a completed run
                // clears the flag.
                if (_mainThreadDatabaseConnection.State == System.Data.ConnectionState.Open &&
                    lastLogId == GetServerLogId() &&
                    hasChanges &&
                    _hasChangesOnServer == false)
                {
                    _hasChangesOnServer = true;
                    RaiseNewChanges(ChangesSource.Server);
                }
            });
        }

        /// <summary>
        /// Returns the StartedAt of the newest SynchronizationLog row (DateTime.MinValue when there
        /// is none) and the number of Log rows after that row's LocalLogId.
        /// </summary>
        public (DateTime, long) GetSyncInfo()
        {
            using (SqliteCommand command = _mainThreadDatabaseConnection.CreateCommand())
            {
                var lastSync = command.Query<SynchronizationLog>("SELECT * FROM SynchronizationLog ORDER BY Id DESC LIMIT 1");
                // LocalLogId is a Guid, so lastLogId has a value whenever a row exists, even when
                // it holds Guid.Empty; the count-all branch runs only when SynchronizationLog is
                // empty.
                var lastLogId = lastSync.LastOrDefault()?.LocalLogId;

                var logsToSync = lastLogId.HasValue ?
                    command.QuerySingle<int>("SELECT COUNT(*) FROM Log WHERE OrderNumber > (SELECT OrderNumber FROM Log WHERE  Id = '" + lastLogId.ToString() + "' ) ORDER BY OrderNumber") :
                    command.QuerySingle<int>($"SELECT COUNT(*) FROM Log ORDER BY OrderNumber");

                return new (lastSync.LastOrDefault()?.StartedAt ?? DateTime.MinValue,
                            logsToSync);
            }
        }

        /// <summary>
        /// Asks the server how many changes follow the newest recorded ServerLogId, or Guid.Empty
        /// if none. onSucess and onFail go straight to the connector and are not wrapped in
        /// _callbackExecution.
        /// </summary>
        public void GetChangesOnServerCount(Action<int> onSucess, Action<int, string> onFail)
        {
            using (SqliteCommand command = _mainThreadDatabaseConnection.CreateCommand())
            {
                var lastSync = command.Query<SynchronizationLog>("SELECT * FROM SynchronizationLog ORDER BY Id DESC LIMIT 1");
                var lastServerLogId = lastSync.LastOrDefault()?.ServerLogId ?? Guid.Empty;

                _serverConnector.GetChangesOnServerCount(lastServerLogId, onSucess, onFail);
            }
        }

        /// <summary>
        /// Starts a run and returns at once; the work continues on a background task. Exactly one
        /// of onCompleted or onFail is dispatched per call, and onProgress receives each
        /// SynchronizationStep. forceReset requests server logs from Guid.Empty and sends every
        /// local Log row.
        /// </summary>
        public void Synchronize(Action<SynchronizationResults> onCompleted, Action<SynchronizationStep, object> onFail, Action<SynchronizationStep, object> onProgress = null, bool forceReset = false)
        {
            _logger.LogTrace("Synchonization started");

            // A second call while a run is active gets SynchronizationAlreadyInProgress through
            // onFail and leaves the running synchronization untouched.
            if (SynchronizationInProgress)
            {
                _logger.LogTrace("Synchonization already in progress");
                _callbackExecution.Execute(() => {
                    onFail?.Invoke(SynchronizationStep.SynchronizationAlreadyInProgress, "");
                });
                return;
            }
            // Every exit path of the background task, including the faulted continuation, calls
            // SynchronizationFinished to put this back to 0.
            Interlocked.Exchange(ref _synchronizationInProgress, 1);

            _progressDuringSynchronization = onProgress;

            // The staging tables are emptied up front so the IncomingLog and OutgoingLog counts
            // reported at the end cover only this run.
            ClearAllLogTables();

            // Picks the latest previous sync by StartedAt; its ServerLogId and LocalLogId are the
            // starting points for download and upload.
            var lastSuccesfullSync = QuerySynchronizationLog("SELECT * FROM SynchronizationLog ORDER BY StartedAt DESC LIMIT 1")
                                    .FirstOrDefault();

            // Guid.Empty is used for both bookmarks when no synchronization has been recorded.
            Guid serverLogIdFromLastSuccesfullSync = lastSuccesfullSync == null ? Guid.Empty : lastSuccesfullSync.ServerLogId;
            Guid lastSynchronizationLocalLogId = lastSuccesfullSync == null ? Guid.Empty : lastSuccesfullSync.LocalLogId;

            // Only the server bookmark is reset here; the local side is reset by passing
            // forceReset to UpdateOutgoingLogTable, which then copies all Log rows.
            if (forceReset)
            {
                serverLogIdFromLastSuccesfullSync = Guid.Empty;
            }
            SynchronizationStateChanged(SynchronizationStep.GettingLogsFromServer, null);

            Task.Run(async () => { // Decouple task from main unity thread
                // Server logs are written into IncomingLog through a repository without a
                // transaction, before the merge transaction starts.
                var getLogsResult = await _serverConectorWrapper.GetLogs(serverLogIdFromLastSuccesfullSync, GetLogRepository("IncomingLog"));

                if (getLogsResult.HasError)
                {
                    var getLogResultReport = new GetLogsWithErrorsProgressReport
                    {
                        ErrorType = getLogsResult.Error,
                        ErrorMessage = getLogsResult.ErrorMessage
                    };

                    // Failures whose message contains "No internet connection" are logged at Trace
                    // level; every other download failure is logged as an error.
                    _logger.Log(getLogsResult.ErrorMessage != null && getLogsResult.ErrorMessage.Contains("No internet connection") ? LogLevel.Trace : LogLevel.Error, "Getting logs from server failed with message: {errorType} {message}", getLogsResult.Error, getLogsResult.ErrorMessage);

                    SynchronizationStateChanged(SynchronizationStep.GetLogsWithErrors, getLogResultReport);
                    // The in-progress flag is cleared before onFail is queued, so the failure
                    // callback can start a new synchronization.
                    SynchronizationFinished();

                    _callbackExecution.Execute(() => {
                        onFail?.Invoke(SynchronizationStep.GetLogsWithErrors, getLogResultReport);
                    });

                    return;
                }

                SynchronizationStateChanged(SynchronizationStep.GetLogsSuccesfull, new GetLogsSuccesfullProgressReport { NumberOfLogsFromServer = -1 });

                // Read before the merge; its Id later becomes the server rollback point passed to
                // UploadLogs.
                var lastIncomingLog = _syncDatabaseConnection.QueryLog("SELECT * FROM IncomingLog ORDER BY OrderNumber DESC LIMIT 1", _jsonSerializer)?.FirstOrDefault();

                // StartedAt uses the server's time from the download response, and the next run
                // uses it as the lower bound for UpdateLogTimes.
                var newSyncLog = new SynchronizationLog()
                {
                    ForceReset = forceReset,
                    StartedAt = getLogsResult.Response.ServerTime,
                };

                var synchronizationResult = new SynchronizationResults();
                // Diff, merge, apply, migrations and incoming action queuing share one
                // transaction. If any step throws, the transaction is disposed without Commit, so
                // none of it persists, and the exception faults the task for the ContinueWith
                // below.
                using (var transaction = _syncDatabaseConnection.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted))
                {
                    var stopWatch = Stopwatch.StartNew();
                    _logger.LogTrace("Starting diff and merge step.");
                    SynchronizationStateChanged(SynchronizationStep.DiffAndMerge, null);

                    using (SqliteCommand command = _syncDatabaseConnection.CreateCommand())
                    {
                        // Without a previous sync the lower bound is the year 200, so in practice
                        // only the upper clamp to server time affects dates.
                        UpdateLogTimes(
                            command,
                            lastSynchronizationLocalLogId,
                            lastSuccesfullSync == null ? new DateTime(200, 1, 1) : lastSuccesfullSync.StartedAt,
                            getLogsResult.Response.ServerTime);

                        // Must run before the merge, which reads OutgoingLog together with
                        // IncomingLog.
                        UpdateOutgoingLogTable(command, lastSynchronizationLocalLogId, forceReset);

                        // The merge is given the two staging tables and the two merged tables, all
                        // on the same transaction; the code below reads its results only from
                        // MergedIncomingLog and MergedOutgoingLog.
                        _logMerge.Merge(
                            command,
                            GetLogRepository("OutgoingLog", transaction),
                            GetLogRepository("IncomingLog", transaction),
                            GetLogRepository("MergedOutgoingLog", transaction),
                            GetLogRepository("MergedIncomingLog", transaction)
                        );

                        // Both merged tables receive fresh GUIDs before anything is applied or
                        // uploaded.
                        AssignNewIdsToLogs(command, "MergedIncomingLog");
                        AssignNewIdsToLogs(command, "MergedOutgoingLog");

                        // Writes each merged server change to the entity tables and records it
                        // through command.Log; a failing row aborts the whole transaction.
                        ApplyLogs("MergedIncomingLog", command);

                        // Runs after ApplyLogs so flagged migration scripts see the server data,
                        // and their new Log rows are added to MergedOutgoingLog for upload.
                        RunMigrationScriptsOnNewData(transaction, command);

                        var incomingActions = GetIncomingAsyncActionsFromLogs("MergedIncomingLog");
                        InsertAsyncActions(incomingActions, command);

                        // Taken after applying and migrations, so the next run's OutgoingLog
                        // starts after every row written in this transaction; Guid.Empty if Log is
                        // empty.
                        var lastLocalLog = command.QueryLog("SELECT * FROM Log ORDER BY OrderNumber DESC LIMIT 1", _jsonSerializer)?.FirstOrDefault();
                        newSyncLog.LocalLogId = lastLocalLog == null ? Guid.Empty : lastLocalLog.Id;

                        SynchronizationStateChanged(SynchronizationStep.InsertingLogsSuccesfull, null);

                        // Counts come from the unmerged staging tables, not from the merged ones.
                        command.CommandText = "SELECT COUNT(*) FROM IncomingLog";
                        synchronizationResult.IncomingLogCount = (long) command.ExecuteScalar();

                        command.CommandText = "SELECT COUNT(*) FROM OutgoingLog";
                        synchronizationResult.OutgoingLogCount = (long) command.ExecuteScalar();
                        _logger.LogTrace("Diff and merge step for incomingLogCount: {incomingLogCount} and otugoingLogCount:{otugoingLogCount} took: {ellapsedMs} ms", synchronizationResult.IncomingLogCount, synchronizationResult.OutgoingLogCount, stopWatch.ElapsedMilliseconds);
                        transaction.Commit();
                    }
                }

                // After the commit. If MergedOutgoingLog has rows, its last Id becomes the
                // recorded ServerLogId; otherwise the recorded value is the rollback point.
                var lastOutgoingLog = _syncDatabaseConnection.QueryLog("SELECT * FROM MergedOutgoingLog ORDER BY OrderNumber DESC LIMIT 1", _jsonSerializer)?.FirstOrDefault();
                // Rollback point precedence: Guid.Empty, then the previous sync's ServerLogId,
                // then the Id of the newest downloaded log if any arrived.
                var serverLogIdForRollback = Guid.Empty;
                if (lastSuccesfullSync != null)
                {
                    serverLogIdForRollback = lastSuccesfullSync.ServerLogId;
                }

                if (lastIncomingLog != null)
                {
                    serverLogIdForRollback = lastIncomingLog.Id;
                }

                newSyncLog.ServerLogId = lastOutgoingLog != null ? lastOutgoingLog.Id : serverLogIdForRollback;

                // Nothing is uploaded when there are no merged outgoing logs, and the run proceeds
                // straight to recording the sync.
                if (lastOutgoingLog != null)
                {
                    SynchronizationStateChanged(SynchronizationStep.UploadingLogsToServer, null);
                    UploadLogsResult uploadLogResult = await _serverConectorWrapper.UploadLogs(serverLogIdForRollback, GetLogRepository("MergedOutgoingLog"));

                    if (uploadLogResult.HasError)
                    {
                        var logResultProgressReport = new LogsUploadedWithErrorProgressReport
                        {
                            ErrorType = uploadLogResult.Error,
                            ErrorMessage = uploadLogResult.ErrorMessage
                        };

                        SynchronizationStateChanged(SynchronizationStep.LogsUploadedWithError, logResultProgressReport);
                        // The merge transaction has already committed, but no SynchronizationLog
                        // row is written, so the next run starts from the same bookmarks.
                        SynchronizationFinished();

                        _callbackExecution.Execute(() => {
                            onFail?.Invoke(SynchronizationStep.LogsUploadedWithError, logResultProgressReport);
                        });

                        return;
                    }
                }

                SynchronizationStateChanged(SynchronizationStep.LogsUploadedSuccesfully, null);
                // Recording the sync and queuing outgoing async actions are committed together, so
                // either both persist or neither does.
                using (var t = _syncDatabaseConnection.BeginTransaction())
                using (SqliteCommand command = _syncDatabaseConnection.CreateCommand())
                {
                    UpdateSynchronizationLogAndInsert(newSyncLog, t);
                    var outgoingActions = GetOutgoingAsyncActionsFromLogs("MergedOutgoingLog");
                    InsertAsyncActions(outgoingActions, command);
                    t.Commit();
                }

                // Runs every queued action, including ones left from earlier runs; onCompleted is
                // dispatched from there.
                await ExcuteAsyncActionsAsync(onCompleted, synchronizationResult);
            })
            .ContinueWith(t =>
            {
                // Any exception escaping the task body, including one from the merge transaction,
                // is reported as GetLogsWithErrors with the task's AggregateException.
                if (t.IsFaulted)
                {
                    _logger.LogError(t.Exception, "An error occurred while executing the merge and diff step.");

                    SynchronizationFinished();

                    _callbackExecution.Execute(() => {
                        onFail?.Invoke(SynchronizationStep.GetLogsWithErrors, t.Exception);
                    });
                }
            });
        }

        /// <summary>
        /// Allows one provider per data type T; registering the same T twice throws
        /// ArgumentException and leaves the first registration in place.
        /// </summary>
        public void RegisterAsyncAction<T>(IAsyncActionProvider<T> asyncAction) where T : class
        {
            if (_registeredActions.ContainsKey(typeof(T)))
            {
                throw new ArgumentException($"Action of type {typeof(T).Name} alreadey registered");
            }
            _registeredActions.Add(typeof(T), new AsyncActionWrapper(asyncAction));
        }

        /// <summary>
        /// Attempts per action within a single run; an action that never succeeds stays queued for
        /// the next run.
        /// </summary>
        private int _maxNumberOfAsyncActionRetries = 3;
        /// <summary>
        /// Reads every queued action in Id order and tries each up to
        /// _maxNumberOfAsyncActionRetries times, deleting it on the first Succes. For example, an
        /// action returning Error three times keeps its row, marks the run as Error and triggers
        /// AsyncActionExecutedWithError.
        /// </summary>
        private async Task ExcuteAsyncActionsAsync(Action<SynchronizationResults> onCompleted, SynchronizationResults results)
        {
            var actionsToExecute = ReadAllAsyncActions().ToList();
            SynchronizationStateChanged(SynchronizationStep.ExecutingAsyncActions, new ExecutingAsyncActionsProgressReport { NumberOfActionsToExecute = actionsToExecute.Count });
            bool hasErrosDuringExecution = false;

            for (int i = 0; i < actionsToExecute.Count; i++)
            {
                var action = actionsToExecute[i];
                var actionWrapper = GetWrapperForAction(action);

                AsyncActionResults actionResults = null;
                // A non-Succes result that threw no exception is retried immediately, with no
                // delay between attempts.
                for (int j = 0; j < _maxNumberOfAsyncActionRetries; j++)
                {
                    try
                    {
                        actionResults = await actionWrapper.ExecuteActionAsync(action.Data);
                        if (actionResults.Result == AsyncActionResult.Succes)
                        {
                            RemoveAction(action);
                            break;
                        }
                    }
                    catch(Exception e)
                    {
                        _logger.LogError(e, "Exception occurred while executing async action of type {actionType}. Retry attempt {retryAttempt} of {maxRetries}", action.ActionType?.Name, j + 1, _maxNumberOfAsyncActionRetries);

                        // An exception becomes an Error result carrying the exception message, so
                        // the report below always has a result after at least one attempt.
                        actionResults = new AsyncActionResults
                        {
                            Result = AsyncActionResult.Error,
                            AdditionalData = e.Message
                        };
                    }
                }

                // Executing is the zero-based index of this action, and ToExecute is the total
                // read at the start.
                var progress_report = new FinishedAsyncActionProgressReport
                {
                    Result = actionResults.Result,
                    AdditionalData = actionResults.AdditionalData,
                    ToExecute = actionsToExecute.Count,
                    Executing = i,
                    AsyncActionParameters = action.Data
                };

                if (actionResults.Result == AsyncActionResult.Succes)
                {
                    SynchronizationStateChanged(SynchronizationStep.AsyncActionExecutedSuccesfully, progress_report);
                    _callbackExecution.Execute(() => {
                        AsyncActionCompleted?.Invoke(action.Data); 
                    });
                }
                else
                {
                    hasErrosDuringExecution = true;
                    SynchronizationStateChanged(SynchronizationStep.AsyncActionExecutedWithError, progress_report);
                }
            }

            // Order: report the final step, set the result, clear the in-progress flag, queue
            // onCompleted, clear the server-changes flag, raise SynchronizationCompleted.
            SynchronizationStateChanged(SynchronizationStep.SynchronizationCompleted, null);
            results.Result = hasErrosDuringExecution ? SynchronizationResult.Error : SynchronizationResult.Succes;
            SynchronizationFinished();
            _callbackExecution.Execute(() => {
                onCompleted?.Invoke(results); 
            });
            _hasChangesOnServer = false;
            RaiseSynchronizationCompleted(results);
        }

        /// <summary>
        /// Called on every exit path of a run; afterwards SynchronizationInProgress is false and
        /// progress reports have no target.
        /// </summary>
        private void SynchronizationFinished()
        {
            Interlocked.Exchange(ref _synchronizationInProgress, 0);
            _progressDuringSynchronization = null;
        }

        /// <summary>
        /// Exception data is logged as an error with its message; any other step is logged at
        /// Trace. The data is passed unchanged to the progress callback.
        /// </summary>
        private void SynchronizationStateChanged(SynchronizationStep step, object data)
        {
            var (logData, isException) = data == null ? ("" , false) : data is Exception e ? (e.Message, true): (_jsonSerializer.Serialize(data), false);
            if (isException)
            {
                _logger.LogError("Synchronization step: {synchronizationStep}. Failed with: {data}", step, logData);
            }
            else
            {
                _logger.LogTrace("Synchronization step: {synchronizationStep}", step);
            }

            _callbackExecution.Execute(() => {
                _progressDuringSynchronization?.Invoke(step, data);
            });
        }

        /// <summary>
        /// Pages through the table by OrderNumber, up to maxNumberOfLogsInMemory rows at a time.
        /// For example, with 2500 rows the pages end at OrderNumbers 1000, 2000 and 2500, and the
        /// fourth query returns nothing and stops the loop. Rows with OrderNumber 0 or less are
        /// skipped.
        /// </summary>
        private void ApplyLogs(string logTableName, SqliteCommand command)
        {
            long orderNumber = 0;
            while (true)
            {
                var logs = command.QueryLog($"SELECT  * FROM {logTableName} WHERE OrderNumber > @OrderNumber ORDER BY OrderNumber LIMIT @MaxRecords", _jsonSerializer, new { OrderNumber = orderNumber, MaxRecords = maxNumberOfLogsInMemory });

                if (logs.Count == 0) break;

                foreach (var log in logs)
                {
                    try
                    {
                        // A log whose Type is none of Insert, Update or Delete changes no entity
                        // but is still recorded through command.Log.
                        if (log.Type == LogType.Insert) command.Insert(log.Data, log.EntityType);
                        if (log.Type == LogType.Update) command.Update(log.Data, log.EntityType);
                        if (log.Type == LogType.Delete) command.Delete(log.Data, log.EntityType);

                        command.Log<object>(
                            log.Data,
                            log.Type,
                            log.EntityType,
                            _jsonSerializer
                        );
                    }
                    catch (Exception e)
                    {
                        _logger.LogError(e, "Failed to apply log record. Id: {logId}, Type: {logType}, EntityType: {entityType}, EntityKey: {entityKey}", log.Id, log.Type, log.EntityType?.Name, log.EntityKey);
                        throw; // Rethrow to revert a transaction higher in call stack 
                    }
                }

                // Continuing after the last OrderNumber of the page keeps each row from being
                // applied twice, since pages are ordered by OrderNumber.
                orderNumber = logs.Last().OrderNumber;
            }
        }

        /// <summary>
        /// Runs only migration scripts whose own class carries
        /// RunMigrationScriptOnSynchronizationAttribute (inherited attributes are ignored), then
        /// copies every Log row they produced into MergedOutgoingLog.
        /// </summary>
        private void RunMigrationScriptsOnNewData(SqliteTransaction tr, SqliteCommand command)
        {
            var lastLocalLog = command.QueryLog("SELECT * FROM Log ORDER BY OrderNumber DESC LIMIT 1", _jsonSerializer)?.FirstOrDefault();
            // The high-water mark is taken before the scripts run, so only rows written by them
            // are copied; 0 when Log is empty.
            long orderNumberLocalLog = lastLocalLog == null ? 0 : lastLocalLog.OrderNumber;

            var filteredMigrationScripts = _dataMigrator.MigrationScripts.Where(x => x.MigrationScript.GetType().IsDefined(typeof(RunMigrationScriptOnSynchronizationAttribute), false));
            _dataMigrator.RunMigrationScripts(_syncDatabaseConnection, filteredMigrationScripts, tr);

            // SELECT * into MergedOutgoingLog requires that table's columns to match Log's in
            // number and order.
            command.CommandText = @"
                            INSERT INTO MergedOutgoingLog 
                            SELECT *
                            FROM Log
                            WHERE OrderNumber > @lastLocalLogOrderNumber
                            ORDER BY OrderNumber
                        ";

            command.Parameters.Add(new SqliteParameter("@lastLocalLogOrderNumber", orderNumberLocalLog));
            command.ExecuteNonQuery();
            command.Parameters.Clear();
        }

        /// <summary>
        /// Trims SynchronizationLog to its 100 newest rows by Id, then inserts the new row, leaving
        /// at most 101 rows.
        /// </summary>
        private void UpdateSynchronizationLogAndInsert(SynchronizationLog newSyncLog, SqliteTransaction tr)
        {
            using (SqliteCommand command = _syncDatabaseConnection.CreateCommand())
            {
                command.Transaction = tr;
                command.CommandText = @"
                    DELETE FROM SynchronizationLog 
                    WHERE Id NOT IN (
                        SELECT Id FROM (
                            SELECT Id FROM SynchronizationLog 
                            ORDER BY Id DESC 
                            LIMIT 100
                        )
                    )";
                command.ExecuteNonQuery();
                command.Parameters.Clear();

                command.CommandText = "INSERT INTO SynchronizationLog (LocalLogId, ServerLogId, StartedAt, ForceReset) VALUES (@LocalLogId, @ServerLogId, @StartedAt, @ForceReset)";
                // Guid.Empty is stored as NULL; QuerySynchronizationLog and GetServerLogId turn
                // NULL back into Guid.Empty.
                command.Parameters.Add(new SqliteParameter("@LocalLogId", newSyncLog.LocalLogId == Guid.Empty ? (object) DBNull.Value : newSyncLog.LocalLogId.ToString()));
                command.Parameters.Add(new SqliteParameter("@ServerLogId", newSyncLog.ServerLogId == Guid.Empty ? (object) DBNull.Value : newSyncLog.ServerLogId.ToString()));
                command.Parameters.Add(new SqliteParameter("@StartedAt", newSyncLog.StartedAt));
                command.Parameters.Add(new SqliteParameter("@ForceReset", newSyncLog.ForceReset));
                command.ExecuteNonQuery();
                command.Parameters.Clear();
            }
        }

        /// <summary>
        /// Maps rows by column name, so column order does not matter and columns not named here are
        /// ignored.
        /// </summary>
        private List<SynchronizationLog> QuerySynchronizationLog(string query)
        {
            var lastSync = new List<SynchronizationLog>();
            using (SqliteCommand command = _syncDatabaseConnection.CreateCommand())
            {
                command.CommandText = query;
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var row = new SynchronizationLog();
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            var columnName = reader.GetName(i);

                            if (columnName == "Id") row.Id = reader.GetInt64(i);
                            if (columnName == "ServerLogId")
                            {
                                if (reader.IsDBNull(i))
                                {
                                    row.ServerLogId = default(Guid);
                                }
                                else
                                {
                                    row.ServerLogId = new Guid(reader.GetString(i));
                                }
                            }
                            if (columnName == "LocalLogId")
                            {
                                if (reader.IsDBNull(i))
                                {
                                    row.LocalLogId = default(Guid);
                                }
                                else
                                {
                                    row.LocalLogId = new Guid(reader.GetString(i));
                                }
                            }
                            if (columnName == "StartedAt") row.StartedAt = reader.GetDateTime(i);
                            if (columnName == "ForceReset") row.ForceReset = reader.GetBoolean(i);
                        }

                        lastSync.Add(row);
                    }
                }
            }
            return lastSync;
        }

        /// <summary>
        /// Reuses the caller's command and, through it, the caller's transaction; each insert
        /// writes the row id back into action.Id.
        /// </summary>
        private void InsertAsyncActions(List<AsyncAction> actions, SqliteCommand command)
        {
            command.CommandText = "INSERT INTO AsyncAction (ActionType, Data) VALUES(@ActionType, @Data); SELECT last_insert_rowid();";
            foreach (var action in actions)
            {
                // The stored type name is the runtime FullName of the data object, which
                // ReadAllAsyncActions resolves back through LogHelper.
                command.Parameters.Add(new SqliteParameter("@ActionType", action.Data.GetType().FullName));
                command.Parameters.Add(new SqliteParameter("@Data", _jsonSerializer.Serialize(action.Data)));
                action.Id = (long) command.ExecuteScalar();
                command.Parameters.Clear();
            }
        }

        /// <summary>
        /// Data is rebuilt with Newtonsoft.Json into the resolved type, so it reaches
        /// ExecuteActionAsync and AsyncActionCompleted as that type.
        /// </summary>
        private List<AsyncAction> ReadAllAsyncActions()
        {
            var result = new List<AsyncAction>();
            using (SqliteCommand command = _syncDatabaseConnection.CreateCommand())
            {
                command.CommandText = "SELECT Id, ActionType, Data FROM AsyncAction ORDER BY Id";

                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        AsyncAction action = new AsyncAction();
                        action.Id = reader.GetInt64(0);
                        action.ActionType = LogHelper.GetEntityTypeFromString(reader.GetString(1));
                        action.Data = Newtonsoft.Json.JsonConvert.DeserializeObject(reader.GetString(2), action.ActionType);
                        result.Add(action);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Runs on its own command outside any transaction, right after an action succeeds.
        /// </summary>
        private void RemoveAction(AsyncAction action)
        {
            using (SqliteCommand command = _syncDatabaseConnection.CreateCommand())
            {
                command.CommandText = "DELETE FROM AsyncAction WHERE Id = " + action.Id;
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Clamps CreationDate of Log rows after fromLogId into [fromDate, toDate]. For example,
        /// with a last sync at 10:00 and server time 12:00, a row dated 09:00 becomes 10:00 and one
        /// dated 13:00 becomes 12:00. If fromLogId matches no row, fromLogNumber stays 0 and every
        /// row with OrderNumber above 0 is considered.
        /// </summary>
        private void UpdateLogTimes(SqliteCommand command, Guid fromLogId, DateTime fromDate, DateTime toDate)
        {
            long fromLogNumber = 0;

            command.CommandText = "SELECT OrderNumber FROM Log WHERE  Id = @FromLogId";
            command.Parameters.Add(new SqliteParameter("@FromLogId", fromLogId.ToString()));
            var fromLogNumberScalar = command.ExecuteScalar();
            command.Parameters.Clear();

            if (fromLogNumberScalar != null)
            {
                fromLogNumber = (long) fromLogNumberScalar;
            }

            command.CommandText = "UPDATE Log SET CreationDate = @FromDate WHERE CreationDate < @FromDate AND OrderNumber > @OrderNumber AND CreationDate > @MinDate"; // MinDate to save Offline changes with correct date
            command.Parameters.Add(new SqliteParameter("@FromDate", fromDate));
            command.Parameters.Add(new SqliteParameter("@OrderNumber", fromLogNumber));
            command.Parameters.Add(new SqliteParameter("@MinDate", DateTime.MinValue));
            command.ExecuteNonQuery();
            command.Parameters.Clear();

            command.CommandText = "UPDATE Log SET CreationDate = @ToDate WHERE CreationDate > @ToDate AND OrderNumber > @OrderNumber";
            command.Parameters.Add(new SqliteParameter("@ToDate", toDate));
            command.Parameters.Add(new SqliteParameter("@OrderNumber", fromLogNumber));
            command.ExecuteNonQuery();
            command.Parameters.Clear();
        }

        /// <summary>
        /// Runs on the sync connection before the background task starts and outside any
        /// transaction.
        /// </summary>
        private void ClearAllLogTables()
        {
            using (SqliteCommand command = _syncDatabaseConnection.CreateCommand())
            {
                command.CommandText = @"
                    DELETE FROM IncomingLog;
                    DELETE FROM OutgoingLog;
                    DELETE FROM MergedIncomingLog;
                    DELETE FROM MergedOutgoingLog;
                ";
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Fills OutgoingLog with the local logs to send. Guid.Empty or forceReset copies all of
        /// Log; otherwise only rows after the bookmark row are copied, and if that row is missing
        /// the subquery yields NULL and nothing is copied.
        /// </summary>
        private void UpdateOutgoingLogTable(SqliteCommand command, Guid fromLogId, bool forceReset)
        {
            if (fromLogId == Guid.Empty || forceReset)
            {
                command.CommandText = "INSERT INTO OutgoingLog SELECT * FROM Log ORDER BY OrderNumber";
            }
            else
            {
                command.CommandText = "INSERT INTO OutgoingLog SELECT * FROM Log WHERE OrderNumber > (SELECT OrderNumber FROM Log WHERE  Id = '" + fromLogId.ToString() + "' ) ORDER BY OrderNumber";
            }
            command.ExecuteNonQuery();
            command.Parameters.Clear();
        }

        /// <summary>
        /// Returns the ServerLogId of the newest SynchronizationLog row by Id, or Guid.Empty when
        /// there is no row or the value is NULL.
        /// </summary>
        private Guid GetServerLogId()
        {
            string serverLogId = null;
            using (SqliteCommand command = _mainThreadDatabaseConnection.CreateCommand())
            {
                command.CommandText = "SELECT ServerLogId FROM SynchronizationLog ORDER BY Id DESC LIMIT 1;";
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    if (reader.Read() && reader.HasRows && !reader.IsDBNull(0))
                    {
                        serverLogId = reader.GetString(0);
                    }
                }
            }

            if (serverLogId == null)
            {
                return Guid.Empty;
            }

            return new Guid(serverLogId);
        }

        /// <summary>
        /// Order numbers are collected first because the reader must be closed before the same
        /// command can run the updates; each row is then matched by OrderNumber and gets a new
        /// GUID.
        /// </summary>
        private void AssignNewIdsToLogs(SqliteCommand command, string logTableName)
        {
            var orderNumbers = new List<long>();
            command.CommandText = "SELECT OrderNumber FROM " + logTableName;
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    orderNumbers.Add(reader.GetInt64(0));
                }
            }
            command.Parameters.Clear();

            command.CommandText = "UPDATE " + logTableName + " SET Id = @Id WHERE OrderNumber = @OrderNumber";
            foreach (var orderNumber in orderNumbers)
            {
                command.Parameters.Add(new SqliteParameter("@OrderNumber", orderNumber));
                command.Parameters.Add(new SqliteParameter("@Id", Guid.NewGuid().ToString())); // To keep the ids even in continious differend sequences
                command.ExecuteNonQuery();
                command.Parameters.Clear();
            }
        }

        /// <summary>
        /// Each registered provider scans the whole merged incoming table through a fresh
        /// repository; the action type is the runtime type of each returned object.
        /// </summary>
        private List<AsyncAction> GetIncomingAsyncActionsFromLogs(string incomingLogTable)
        {
            var asyncActions = new List<AsyncAction>();

            foreach (var actionWrapper in _registeredActions.Values)
            {
                asyncActions.AddRange(actionWrapper.ProcessIncomingLogs(GetLogRepository(incomingLogTable)).Select(x => new AsyncAction { ActionType = x.GetType(), Data = x }));
            }

            return asyncActions;
        }

        /// <summary>
        /// Same as the incoming variant, for the outgoing table. An object's runtime type must
        /// equal a registered T, or GetWrapperForAction will not find it later.
        /// </summary>
        private List<AsyncAction> GetOutgoingAsyncActionsFromLogs(string outgoingLogTable)
        {
            var asyncActions = new List<AsyncAction>();

            foreach (var actionWrapper in _registeredActions.Values)
            {
                asyncActions.AddRange(actionWrapper.ProcessOutgoingLogs(GetLogRepository(outgoingLogTable)).Select(x => new AsyncAction { ActionType = x.GetType(), Data = x }));
            }

            return asyncActions;
        }

        private AsyncActionWrapper GetWrapperForAction(AsyncAction action)
        {
            return _registeredActions[action.ActionType];
        }

        /// <summary>
        /// Repositories always use the sync connection; a transaction is passed only for the merge
        /// tables inside the diff-and-merge transaction.
        /// </summary>
        private LogRepository GetLogRepository(string logTableName, SqliteTransaction transaction = null) => new LogRepository(_syncDatabaseConnection, transaction, _jsonSerializer, logTableName);

        /// <summary>
        /// Dispatches through _callbackExecution; also used as the handler for the repository's
        /// NewChanges event.
        /// </summary>
        private void RaiseNewChanges(ChangesSource changesSource)
        {
            _callbackExecution.Execute(() => {
                NewChanges?.Invoke(changesSource);
            });
        }

        private void RaiseSynchronizationCompleted(SynchronizationResults results)
        {
            _callbackExecution.Execute(() =>
            {
                SynchronizationCompleted?.Invoke(results);   
            });
        }

        /// <summary>
        /// Everything from here on delegates to the repository with the arguments unchanged.
        /// </summary>
        public DatabaseTransaction BeginTransaction() => _synchronizationDataRepository.BeginTransaction();

        public void ExecuteInTransactionIfAlreadyExists(Action<SqliteTransaction> action) => _synchronizationDataRepository.ExecuteInTransactionIfAlreadyExists(action);

        public void Insert<T>(T entity) => _synchronizationDataRepository.Insert(entity);

        public void InsertMany<T>(List<T> entities) => _synchronizationDataRepository.InsertMany(entities);

        public void Update<T>(T entity) => _synchronizationDataRepository.Update(entity);

        public void UpdateMany<T>(List<T> entities) => _synchronizationDataRepository.UpdateMany(entities);

        public void Delete<T>(T entity) => _synchronizationDataRepository.Delete(entity);

        public void DeleteMany<T>(List<T> entities) => _synchronizationDataRepository.DeleteMany(entities);

        public List<T> Query<T>(string query) => _synchronizationDataRepository.Query<T>(query);

        public List<T> Query<T>(string query, object parameters) => _synchronizationDataRepository.Query<T>(query, parameters);
    }
}
