/*
 * Stands in for the sync server using a local SQLite database and folder. The database is
 * config.db in a "Sync" directory next to the app's persistent data folder. GetLogs copies that
 * database's Log rows into the incoming repository, and UploadLogs appends the outgoing
 * repository's logs to it. Each callback is scheduled on MainThreadTaskScheduler with a delay
 * argument of 1000. File actions copy or delete files between the app's "files" folder and the
 * working folder. The two Process methods turn FileContent logs into those file actions.
 */
using GALLANIX;
using TELTALIA.DataAccess.AsyncActionProviders;
using TELTALIA.DataAccess.Files;

using TELTALIA.Models;
using TELTALIA.Models.Queryable;
using TELTALIA.Utilities;

using Microsoft.Data.Sqlite;

using SqliteExtensions;
using SqliteExtensions.Logging;
using SqliteExtensions.Migrations;
using SqliteExtensions.Synchronization;
using SqliteExtensions.Utilities;

using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using UnityEngine;

namespace TELTALIA.DataAccess
{
    public class TestServerConnector : IServerConnector
    {
        private SqliteConnection _databseConnection;
        private IJsonSerializer _jsonSerializer;
        private string _workingFolder;
        public TestServerConnector()
        {
            // The "Sync" folder sits next to the persistent data path, not inside it;
            // CreateSubdirectory creates it if needed.
            var directory = new DirectoryInfo(Application.persistentDataPath).Parent.CreateSubdirectory("Sync");
            _workingFolder = directory.FullName;
            _databseConnection = prepareDatabase(_workingFolder);
            _jsonSerializer = new JsonSerializer();
        }
        public void GetLogs(Guid lastEventId,LogRepository incomingLogRepository,Action<GetLogsResponse> onSuccess
            ,Action<GetLogsError,string> onFail)
        {
            // An empty id returns every server log. Otherwise the id must match exactly one row,
            // and only logs with a higher OrderNumber are returned. Any other count leaves the
            // list empty.
            List<Log> logs = new List<Log>();
            using (SqliteCommand command = _databseConnection.CreateCommand())
            {
                if (lastEventId == Guid.Empty)
                {
                    logs = command.QueryLog("SELECT * FROM Log ORDER BY OrderNumber", _jsonSerializer);
                }
                else
                {
                    command.CommandText = "SELECT COUNT(*) FROM Log WHERE Id = @Id";
                    command.Parameters.Add(new SqliteParameter("@Id", lastEventId.ToString()));
                    long numberOfRows = (long)command.ExecuteScalar();
                    // Parameters are cleared so the same command can run the next query without
                    // the @Id parameter attached.
                    command.Parameters.Clear();
                    if (numberOfRows == 0)
                    {
                        MainThreadTaskScheduler.ScheduleTask(() =>
                        {
                            onFail(GetLogsError.LogIdDoesNotEsist, "");
                        }, 1000);
                        return;
                    }
                    else if (numberOfRows == 1)
                    {
                        logs = command.QueryLog("SELECT * FROM Log WHERE OrderNumber > (SELECT OrderNumber FROM Log WHERE " +
                            " Id = '" + lastEventId.ToString() + "' ) " +
                            " ORDER BY OrderNumber", _jsonSerializer);
                    }
                }
            }
            // Every fetched log goes through a single add command and one commit.
            using(var addLogCommand = incomingLogRepository.CreateAddLogCommand())
            {
                foreach(var log in logs)
                {
                    addLogCommand.Execute(log);
                }
                addLogCommand.Commit();
            }
            MainThreadTaskScheduler.ScheduleTask(() =>
            {
                onSuccess(new GetLogsResponse() { ServerTime = DateTime.UtcNow });
            }, 1000);
            
        }
        public void UploadLogs(Guid lastEventId,LogRepository outgoingLogRepository, Action onSuccess
            ,Action<UploadLogsError, string> onFail)
        {
            // The upload is accepted only if the caller's lastEventId equals the id of the newest
            // server log, or the caller passes an empty Guid. Example: server newest A and caller
            // B gives LogIdNotMatchingTheLastLogId, while an empty caller id is always accepted.
            Log lastLog = null;
            using (SqliteCommand command = _databseConnection.CreateCommand())
            {
                lastLog = command.QueryLog("SELECT * FROM Log ORDER BY OrderNumber DESC LIMIT 1", _jsonSerializer).FirstOrDefault();
            }
            Guid id = lastLog == null ? Guid.Empty : lastLog.Id;
            if (id != lastEventId && lastEventId != Guid.Empty)
            {
                MainThreadTaskScheduler.ScheduleTask(() =>
                {
                    onFail(UploadLogsError.LogIdNotMatchingTheLastLogId, "");
                },1000);
                return;
            }
            // Every outgoing log is appended, not only those after lastEventId.
            addLogs(outgoingLogRepository.QueryLog("SELECT * FROM {0} ORDER BY OrderNumber"));
            MainThreadTaskScheduler.ScheduleTask(() =>
            {
                onSuccess();
            }, 1000);
        }
        public void HasChangesOnServer(Guid logId, Action<bool> onSuccess)
        {
            throw new NotSupportedException();
        }
        public void GetChangesOnServerCount(Guid logId, Action<int> onSuccess, Action<int, string> onFail)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Opens config.db in workingFolder and creates the Log table when the file did not exist
        /// before.
        /// </summary>
        private SqliteConnection prepareDatabase(string workingFolder)
        {
            string filename = Path.Combine(workingFolder, "config.db");
            bool migrateTableCreationNeeded = false;
            // The check comes before Open because opening the connection creates the file, after
            // which it would always exist.
            if (!File.Exists(filename))
            {
                migrateTableCreationNeeded = true;
            }
            Uri uri = new Uri(filename);
            string connectionString = null;
            // A Data Source that starts with "file:" is opened as an SQLite URI; on macOS the
            // prefix is shortened to "file:/".
            if (Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor)
            {
                connectionString = "Data Source=" + uri.ToString().Replace("file:///", "file:/");
            }
            else
            {
                connectionString = "Data Source=" + uri.AbsoluteUri;
            }
            SqliteConnection connection = new SqliteConnection(connectionString);
            connection.Open();
            if (migrateTableCreationNeeded)
            {
                using (SqliteCommand command = connection.CreateCommand())
                {
                    var migrationCreateLogTable = new LogTableCreation();
                    migrationCreateLogTable.Migrate(command);
                }
            }
            return connection;
        }
        /// <summary>
        /// Inserts all logs inside one transaction, so they are committed together.
        /// </summary>
        private void addLogs(List<Log> logs)
        {
            using (SqliteTransaction dbTransaction = _databseConnection.BeginTransaction())
            {
                using (SqliteCommand command = _databseConnection.CreateCommand())
                {
                    command.Transaction = dbTransaction;
                    foreach (var changes in logs)
                    {
                        command.CommandText = @"INSERT INTO LOG 
                              ( Id, Type, CreationDate, EntityType, EntityKey, TableName, Data) VALUES
                              (@Id, @Type, @CreationDate, @EntityType, @EntityKey, @TableName, @Data)";
                        
                        // A log without an id gets a fresh Guid, so every stored row has an Id
                        // that GetLogs can look up.
                        command.Parameters.Add(new SqliteParameter("@Id", changes.Id == Guid.Empty ? Guid.NewGuid().ToString() : changes.Id.ToString()));
                        command.Parameters.Add(new SqliteParameter("@Type", changes.Type));
                        command.Parameters.Add(new SqliteParameter("@CreationDate", changes.CreationDate));
                        // EntityType is stored as names derived by LogHelper, and Data as JSON
                        // from the serializer.
                        command.Parameters.Add(new SqliteParameter("@EntityType", LogHelper.GetEntityName(changes.EntityType as Type)));
                        command.Parameters.Add(new SqliteParameter("@EntityKey", changes.EntityKey));
                        command.Parameters.Add(new SqliteParameter("@TableName", LogHelper.GetTableName(changes.EntityType as Type)));
                        command.Parameters.Add(new SqliteParameter("@Data", _jsonSerializer.Serialize(changes.Data)));
                        command.ExecuteNonQuery();
                        // The command is reused for every row, so its parameters are cleared
                        // before the next set is added.
                        command.Parameters.Clear();
                    }
                                         
                }
                dbTransaction.Commit();
            }
        }

        /// <summary>
        /// All four checks are independent ifs on ActionType; an unknown type calls no branch, and
        /// onFinish is never called. Every matching branch reports Succesfull, even when it only
        /// logs a skipped path.
        /// </summary>
        public void Execute(FileContenActionParameter parameters, Action<AsyncActionResult, object> onFinish)
        {
            MainThreadTaskScheduler.ScheduleTask(() =>
            {
                if (parameters.ActionType == (int)FileContentActionType.AddFile)
                {
                    // AddFile copies files/<id><extension> into the working folder under the bare
                    // id, overwriting any existing copy.
                    string sourcePath = getLocalFilePath(parameters);
                    string destinationPath = Path.Combine(_workingFolder, parameters.FileContentId);
                    if (!isInsideFolder(sourcePath, getLocalFilesFolder()) || !isInsideFolder(destinationPath, _workingFolder))
                        Debug.Log("File path for " + parameters.FileContentId + " is outside its folder");
                    else if(File.Exists(sourcePath))
                        File.Copy(sourcePath, destinationPath,true);
                    else
                    {
                        Debug.Log("File at path " + sourcePath + " does not exist");
                    }
                        
                    onFinish(AsyncActionResult.Succesfull, null);
                }

                if (parameters.ActionType == (int)FileContentActionType.DownloadFile)
                {
                    // DownloadFile is the reverse copy, from the working folder's <id> back to the
                    // local path with the file name's extension.
                    string sourcePath = Path.Combine(_workingFolder, parameters.FileContentId);
                    string destinationPath = getLocalFilePath(parameters);
                    if (!isInsideFolder(sourcePath, _workingFolder) || !isInsideFolder(destinationPath, getLocalFilesFolder()))
                        Debug.Log("File path for " + parameters.FileContentId + " is outside its folder");
                    else if(File.Exists(sourcePath))
                        File.Copy(sourcePath, destinationPath, true);
                    else
                    {
                        Debug.Log("File at path " + sourcePath + " does not exist");
                    }
                    onFinish(AsyncActionResult.Succesfull,null);
                }

                // DeleteFileOnServer removes only the working-folder copy.
                if (parameters.ActionType == (int)FileContentActionType.DeleteFileOnServer)
                {
                    string sourcePath = Path.Combine(_workingFolder, parameters.FileContentId);
                    if (!isInsideFolder(sourcePath, _workingFolder))
                        Debug.Log("File path for " + parameters.FileContentId + " is outside its folder");
                    else if(File.Exists(sourcePath))
                        File.Delete(sourcePath);
                    else
                    {
                        Debug.Log("File at path " + sourcePath + " does not exist");
                    }
                    
                    onFinish(AsyncActionResult.Succesfull, null);
                }

                // DeleteLocalFile removes only the file under the local "files" folder.
                if (parameters.ActionType == (int)FileContentActionType.DeleteLocalFile)
                {
                    string localFilePath = getLocalFilePath(parameters);
                    if (!isInsideFolder(localFilePath, getLocalFilesFolder()))
                        Debug.Log("File path for " + parameters.FileContentId + " is outside its folder");
                    else if(File.Exists(localFilePath))
                        File.Delete(localFilePath);
                    else
                    {
                        Debug.Log("File at path " + localFilePath + " does not exist");
                    }
                    onFinish(AsyncActionResult.Succesfull, null);
                }
            },1000);
        }
        private string getLocalFilesFolder()
        {
            return Application.persistentDataPath + Path.DirectorySeparatorChar + "files";
        }
        /// <summary>
        /// Both paths are made absolute first, so ".." segments are resolved before comparing.
        /// </summary>
        private static bool isInsideFolder(string path, string folder)
        {
            // The single trailing separator keeps sibling names from matching. Example: folder
            // "/data/files" becomes "/data/files/", so "/data/filesX/a" is outside. The ordinal
            // comparison is case-sensitive.
            string fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullFolder, StringComparison.Ordinal);
        }
        /// <summary>
        /// Example: id "abc" with name "photo.jpg" gives &lt;persistentDataPath&gt;/files/abc.jpg;
        /// a name without an extension gives just .../files/abc.
        /// </summary>
        private string getLocalFilePath(FileContenActionParameter parameters)
        {
            return Application.persistentDataPath + Path.DirectorySeparatorChar + "files" + Path.DirectorySeparatorChar + parameters.FileContentId
                + Path.GetExtension(parameters.FileName);
        }
        /// <summary>
        /// Takes only FileContent logs and keeps the last log per EntityKey in input order. Create
        /// or Update then gives DownloadFile, and Delete gives DeleteLocalFile. Example: Create
        /// then Delete for one key yields a single DeleteLocalFile. Other log types yield nothing.
        /// </summary>
        public List<FileContenActionParameter> ProcessIncomingLogs(IEnumerable<Log> logs)
        {
            var fileLogs = logs.Where(x => x.EntityType == typeof(FileContent)).GroupBy(x => x.EntityKey).Select(x => x.Last()).ToList();
            List<FileContenActionParameter> fileParameters = new List<FileContenActionParameter>();
            foreach (var log in fileLogs)
            {
                if (log.Type == SqliteExtensions.Logging.LogType.Create || log.Type == SqliteExtensions.Logging.LogType.Update)
                {
                    fileParameters.Add(new FileContenActionParameter()
                    {
                        FileContentId = (log.Data as FileContent).id,
                        FileName = (log.Data as FileContent).name,
                        ActionType = (int)FileContentActionType.DownloadFile
                    });
                }
                if (log.Type == SqliteExtensions.Logging.LogType.Delete)
                {
                    fileParameters.Add(new FileContenActionParameter()
                    {
                        FileContentId = (log.Data as FileContent).id,
                        FileName = (log.Data as FileContent).name,
                        ActionType = (int)FileContentActionType.DeleteLocalFile
                    });
                }
            }
            return fileParameters;
        }
        /// <summary>
        /// Works the same way as ProcessIncomingLogs for the upload direction: Create or Update
        /// becomes AddFile, and Delete becomes DeleteFileOnServer.
        /// </summary>
        public List<FileContenActionParameter> ProcessOutgoingLogs(IEnumerable<Log> logs)
        {
            var fileLogs = logs.Where(x => x.EntityType == typeof(FileContent)).GroupBy(x => x.EntityKey).Select(x => x.Last()).ToList();
            List<FileContenActionParameter> fileParameters = new List<FileContenActionParameter>();
            foreach (var log in fileLogs)
            {
                if (log.Type == SqliteExtensions.Logging.LogType.Create || log.Type == SqliteExtensions.Logging.LogType.Update)
                {
                    fileParameters.Add(new FileContenActionParameter()
                    {
                        FileContentId = (log.Data as FileContent).id,
                        FileName = (log.Data as FileContent).name,
                        ActionType = (int)FileContentActionType.AddFile
                    });
                }
                if (log.Type == SqliteExtensions.Logging.LogType.Delete)
                {
                    fileParameters.Add(new FileContenActionParameter()
                    {
                        FileContentId = (log.Data as FileContent).id,
                        FileName = (log.Data as FileContent).name,
                        ActionType = (int)FileContentActionType.DeleteFileOnServer
                    });
                }
            }
            return fileParameters;
        }
    }
}
