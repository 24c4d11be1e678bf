/*
 * Reconciles an outgoing and an incoming log table into two merged tables. Both inputs are first
 * compacted in place by CompressLog. MergeLogs then walks one table in OrderNumber order and
 * compares each log with the latest known log for the same entity and table. It writes a copy with
 * an adjusted type, or writes nothing. Outgoing logs are merged first, then incoming ones, with
 * CreationDate ties going to the incoming side.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Data.Sqlite;
using SqliteExtensions.Logging;

namespace SqliteExtensions.Synchronization
{
    public class LogMerge : ILogMerge
    {
        /// <summary>
        /// Insert and Update count as the same kind when testing whether two logs carry identical
        /// data.
        /// </summary>
        static HashSet<LogType> insertOrUpdate = new HashSet<LogType>()
        {
            LogType.Insert,
            LogType.Update
        };

        public void Merge(SqliteCommand command, LogRepository outgoingLogrepository, LogRepository incomingLogrepository, LogRepository mergedOutgoingLogrepository, LogRepository mergedIncomingLogrepository)
        {
            CompressLog(command, outgoingLogrepository.LogTableName);
            CompressLog(command, incomingLogrepository.LogTableName);

            // Example of the tie rule: outgoing and incoming Updates of one row, both at 10:00
            // with different data. The outgoing pass drops its log because the dates are not
            // strictly newer. The incoming pass, comparing with >=, writes an Update to the merged
            // incoming table.
            MergeLogs(command, outgoingLogrepository, incomingLogrepository, mergedOutgoingLogrepository, false);
            MergeLogs(command, incomingLogrepository, outgoingLogrepository, mergedIncomingLogrepository, true);
        }
        
        static void MergeLogs(SqliteCommand command, LogRepository sourceLogRepository, LogRepository targetLogRepository, LogRepository destinationLogRepsoitory, bool checkDateEquality)
        {
            Log source = null;

            using (var logAdder = destinationLogRepsoitory.CreateAddLogCommand())
            {
                while (true)
                {
                    // Fetches only the next log after the previous OrderNumber, starting from 0,
                    // so the table is walked in order one row per query.
                    source = sourceLogRepository.QueryLog("SELECT * FROM {0} WHERE OrderNumber > @OrderNumber ORDER BY OrderNumber LIMIT 1", new
                    {
                        OrderNumber = source == null ? 0 : source.OrderNumber
                    }).FirstOrDefault();

                    if(source == null)
                    {
                        break;
                    }

                    var targetLogs = targetLogRepository.QueryLog("SELECT * FROM {0} WHERE EntityKey = @EntityKey AND TableName = @TableName ORDER BY OrderNumber", new
                    {
                        source.EntityKey,
                        source.TableName
                    });

                    // Logs already written for this entity in this pass; when any exist, the
                    // newest of them becomes the comparison point.
                    var destinationLogs = destinationLogRepsoitory.QueryLog("SELECT * FROM {0} WHERE EntityKey = @EntityKey AND TableName = @TableName ORDER BY OrderNumber", new
                    {
                        source.EntityKey,
                        source.TableName
                    });

                    var destinationMatch = destinationLogs.Any();
                    // The comparison point is the newest merged log if there is one, else the
                    // newest log for the entity in the other table.
                    var target = destinationLogs.LastOrDefault() ?? targetLogs.LastOrDefault();
                    // The destination starts from Log.Copy of the source; only its Type is changed
                    // below before it is written.
                    var destination = Log.Copy(source);

                    // With no log for this entity on either side there is nothing to reconcile, so
                    // the source is written with its own type.
                    if(target == null)
                    {
                        logAdder.Execute(destination);
                    }
                    else
                    {
                        // Once this pass has written a log for the entity, later source logs for
                        // it count as newer regardless of dates, so that entity's sequence stays
                        // together.
                        var sourceAfterTarget = source.CreationDate > target.CreationDate || destinationMatch;

                        if (checkDateEquality)
                        {
                            sourceAfterTarget = source.CreationDate >= target.CreationDate || destinationMatch;
                        }

                        // Insert/update pairs and delete pairs whose data IsDataEqual reports
                        // equal are skipped as redundant.
                        if (insertOrUpdate.Contains(source.Type) && insertOrUpdate.Contains(target.Type))
                        {
                            if (sourceLogRepository.IsDataEqual(source, target))
                            {
                                continue;
                            }
                        }
                        if (source.Type == LogType.Delete && target.Type == LogType.Delete)
                        {
                            if (sourceLogRepository.IsDataEqual(source, target))
                            {
                                continue;
                            }
                        }

                        // A newer Insert or Update becomes Update over an Insert or Update and
                        // Insert over a Delete. A newer Delete stays Delete over an Insert or
                        // Update. Any other case writes nothing, including an older source or a
                        // Delete over a Delete with different data.
                        if (source.Type == LogType.Insert && sourceAfterTarget)
                        {
                            switch (target.Type)
                            {
                                case LogType.Insert:
                                    destination.Type = LogType.Update;
                                    logAdder.Execute(destination);
                                    break;
                                case LogType.Update:
                                    destination.Type = LogType.Update;
                                    logAdder.Execute(destination);
                                    break;
                                case LogType.Delete:
                                    destination.Type = LogType.Insert;
                                    logAdder.Execute(destination);
                                    break;
                            }
                        }
                        else if (source.Type == LogType.Update && sourceAfterTarget)
                        {
                            switch (target.Type)
                            {
                                case LogType.Insert:
                                    destination.Type = LogType.Update;
                                    logAdder.Execute(destination);
                                    break;
                                case LogType.Update:
                                    destination.Type = LogType.Update;
                                    logAdder.Execute(destination);
                                    break;
                                case LogType.Delete:
                                    destination.Type = LogType.Insert;
                                    logAdder.Execute(destination);
                                    break;
                            }
                        }
                        else if (source.Type == LogType.Delete && sourceAfterTarget)
                        {
                            switch (target.Type)
                            {
                                case LogType.Insert:
                                    destination.Type = LogType.Delete;
                                    logAdder.Execute(destination);
                                    break;
                                case LogType.Update:
                                    destination.Type = LogType.Delete;
                                    logAdder.Execute(destination);
                                    break;
                            }
                        }
                    }
                }

                // Committed only after the whole loop, so an exception earlier lets the using
                // block roll the entire pass back.
                logAdder.Commit();
            }
        }

        /// <summary>
        /// Shrinks a log table in place per EntityKey and TableName. It runs several statements in
        /// one ExecuteNonQuery and overwrites the passed command's CommandText.
        /// </summary>
        public static void CompressLog(SqliteCommand command, string logTableName)
        {
            // Some entities have both a type-0 and a type-2 log. For those, every log from the
            // first type-0 through the last type-2 is deleted. Afterwards all type-0 and type-2
            // logs are kept, but a type-1 log is kept only if no later log of any type exists for
            // its entity. Examples: logs 5 (type 0), 7 (type 1), 9 (type 2) are all removed. Logs
            // 3 and 4, both type 1, leave only 4. A type-2 at 2 before a type-0 at 5 gives an
            // empty range, so step one deletes nothing. The temporary tables are dropped at the
            // end.
            command.CommandText = string.Format(@"
                CREATE TEMPORARY TABLE LogRange AS
                SELECT
                    l.EntityKey AS EntityKey,
                    l.TableName AS TableName,
                    (
						SELECT
							OrderNumber
						FROM {0} l2
						WHERE l2.EntityKey = l.EntityKey AND l2.TableName = l.TableName AND l2.Type = 0
						ORDER BY l2.OrderNumber ASC
						LIMIT 1
					) AS StartOrderNumber,
                    (
						SELECT
							OrderNumber
						FROM {0} l2
						WHERE l2.EntityKey = l.EntityKey AND l2.TableName = l.TableName AND l2.Type = 2 
						ORDER BY l2.OrderNumber DESC
						LIMIT 1
					) AS EndOrderNumber
                FROM (
					SELECT DISTINCT EntityKey, TableName FROM {0} 
				) AS l 
                WHERE StartOrderNumber IS NOT NULL AND EndOrderNumber IS NOT NULL;

                CREATE INDEX IX_LogRange_EntityKey_TableName ON LogRange (EntityKey, TableName);

                DELETE FROM {0} WHERE Id IN 
                (
                    SELECT l.Id
                    FROM {0} l
                    INNER JOIN LogRange lr ON lr.EntityKey = l.EntityKey AND lr.TableName = l.TableName AND l.OrderNumber >= lr.StartOrderNumber AND l.OrderNumber <= lr.EndOrderNumber
                );
                DROP TABLE LogRange;

                CREATE TEMPORARY TABLE CompressedLog AS
                SELECT
                    l.*
                FROM {0} l
                WHERE (l.Type = 1 AND NOT EXISTS(
					SELECT *
					FROM
						{0} l2
					WHERE l2.EntityKey = l.EntityKey AND l2.TableName = l.TableName AND l2.OrderNumber > l.OrderNumber
					LIMIT 1
				)) OR l.Type = 0 OR l.Type = 2;

                DELETE FROM {0};
                INSERT INTO {0} SELECT * FROM CompressedLog;

                DROP TABLE CompressedLog;
                ", logTableName);

            command.ExecuteNonQuery();
        }
    }
}
