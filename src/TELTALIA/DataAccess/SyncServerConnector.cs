/*
 * Connects local SQLite change logs to a remote sync server over HTTP. GetLogs streams the
 * server's log list into a temporary file, then parses it into the incoming repository. UploadLogs
 * serializes the outgoing repository into a temporary JSON file and posts that file as the body.
 * Two check calls ask whether, or how many, server changes exist after a given sync id. Every
 * request goes out through the authorization service, and every public call first requires a
 * non-zero user id.
 */
using GALLANIX;
using SqliteExtensions.Synchronization;

using BestHTTP;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Text;

using UnityEngine;
namespace TELTALIA.DataAccess
{
    public class SyncServerConnector : IServerConnector
    {
        /// <summary>
        /// The constructor copies the server URL once, so later changes to the application's
        /// ServerURL do not affect this instance.
        /// </summary>
        private IAuthorizationService _authorizationService;
        private IUserSettings _userSettings;
        private IHCVApplication _application;
        private string _serverUrl;
        public SyncServerConnector(IAuthorizationService authorizationService,IUserSettings userSettings,IHCVApplication application)
        {
            _authorizationService = authorizationService;
            _userSettings = userSettings;
            _application = application;
            _serverUrl = _application.ServerURL;
        }
        public void GetLogs(Guid lastEventId, LogRepository incomingLogRepository, Action<GetLogsResponse> onSuccess
            , Action<GetLogsError, string> onFail)
        {
            // Precondition for every server call: a user must be set, otherwise a bare Exception
            // is thrown before any request is built.
            if (_userSettings.UserId == 0)
                throw new Exception();
            string path = _serverUrl+"/app/sync/logs/1/findAll";
            // An empty Guid means no previous sync, so the query string is left off and the server
            // is asked for everything.
            if (lastEventId != Guid.Empty)
                path += "?syncId=" + lastEventId.ToString();
            // The response body is written fragment by fragment into a uniquely named temporary
            // file instead of being held in memory.
            var fs = new FileStream(Path.Combine(_application.TemporaryFolderPath, Guid.NewGuid().ToString()), FileMode.OpenOrCreate);
            HTTPRequest request = new HTTPRequest(new Uri(path),
                    (req, resp) =>
                    {
                        switch (req.State)
                        {
                            // The request finished without any problem.
                            case HTTPRequestStates.Finished:
                                if (resp.IsSuccess)
                                {
                                    try
                                    {
                                        // The streaming handler left the position at the end of
                                        // the file, so it is rewound before parsing.
                                        fs.Position = 0;
                                        // Parsing adds every received log to the incoming
                                        // repository and commits; disposing the StreamReader
                                        // inside the parser also closes fs.
                                        var findAllResponse = parseFindAllRespones(fs, incomingLogRepository);
                                        onSuccess(new GetLogsResponse() { ServerTime = findAllResponse.UtcTime });
                                    }
                                    catch (Exception exception)
                                    {
                                        fs.Close();
                                        onFail(GetLogsError.UnknownError, exception.Message);
                                    }
                                }
                                else
                                {
                                    // The body of a failed response is read back from whatever the
                                    // streaming handler wrote to fs and decoded as UTF-8 text.
                                    fs.Position = 0;
                                    byte[] bytes = new byte[fs.Length];
                                    fs.Read(bytes, 0, bytes.Length);
                                    var message = Encoding.UTF8.GetString(bytes);
                                    fs.Close();
                                    if (onFail != null)
                                    {
                                        // A 404 whose message contains "Log with id" and "does not
                                        // exists" becomes LogIdDoesNotEsist, so callers can tell a
                                        // stale sync id from other failures.
                                        onFail(parseGetLogsError(resp.StatusCode, message), message);
                                    }
                                }
                                break;

                            // The request finished with an unexpected error. The request's Exception property may contain more info about the error.
                            default:
                                // Every state other than Finished (errors, aborts, timeouts) is
                                // reported with the same "No internet connection." message.
                                fs.Close();
                                if (onFail != null)
                                    onFail(GetLogsError.UnknownError, "No internet connection.");
                                break;
                        }
                    });
            // Fragments up to this size are handed to the OnStreamingData handler below.
            request.StreamFragmentSize = 1 * 1024 * 1024; // 1 megabyte
            request.DisableCache = true;
            // Applies the 10-minute overall timeout to the streamed download as well; connecting
            // has its own 5-minute limit.
            request.EnableTimoutForStreaming = true;
            request.Timeout = TimeSpan.FromMinutes(10);
            request.ConnectTimeout = TimeSpan.FromMinutes(5);
            request.MethodType = HTTPMethods.Get;
            request.OnStreamingData += (HTTPRequest req, HTTPResponse resp, byte[] dataFragment, int dataFragmentLength) =>
            {
                // Appends each fragment in arrival order, so the file holds the body exactly as
                // received.
                fs.Write(dataFragment, 0, dataFragmentLength);
                return true;
            };
            // The callback given here receives a result whose Message is passed on to onFail as
            // UnknownError.
            _authorizationService.AuthorizeAndSendRequest(request, (result) =>
            {
                onFail(GetLogsError.UnknownError, result.Message);
            });
        }
        /// <summary>
        /// Uploads every log in the outgoing repository as one JSON array; onSuccess takes no data
        /// and signals only that the server accepted the body.
        /// </summary>
        public void UploadLogs(Guid lastEventId,LogRepository outgoingLogRepository, Action onSuccess
            , Action<UploadLogsError, string> onFail)
        {
            if (_userSettings.UserId == 0)
                throw new Exception();
            string path = _serverUrl + "/app/sync/logs/1/update";
            if (lastEventId != Guid.Empty)
                path += "?syncId=" + lastEventId.ToString();
            
            // The JSON is built in a temporary file first, so a serialization failure is reported
            // before any request is made.
            var filePath = Path.Combine(_application.TemporaryFolderPath, Guid.NewGuid().ToString());
            FileStream fileStream = null;
            try
            {
                fileStream = new FileStream(filePath, FileMode.OpenOrCreate);
                writeLogsToFileStream(fileStream, outgoingLogRepository);
            }
            catch (Exception e)
            {
                // On a write failure the stream is closed, onFail is called and the method returns
                // without sending anything.
                if (fileStream != null)
                    fileStream.Close();
                onFail(UploadLogsError.UnknownError, e.Message);
                Debug.Log(e.ToString());
                return;
            }
            HTTPRequest request = new HTTPRequest(new Uri(path),
                    (req,resp)=>
                    {
                        // A null response means the request got no reply at all, which is reported
                        // as no internet connection.
                        if(resp == null)
                        {
                            if(onFail != null)
                            {
                                onFail(UploadLogsError.UnknownError, "No internet connection.");
                            }
                            return;
                        }
                        if ( resp.IsSuccess )
                        {
                            if( onSuccess != null )
                            {
                                onSuccess();
                            }
                        }
                        else
                        {
                            // Something went wrong, and we have a problem.
                            if(onFail != null)
                            {
                                Debug.Log(resp.Message);
                                // parseUploadLogsError turns known 404 messages into specific
                                // errors, for example "is not last log" into
                                // LogIdNotMatchingTheLastLogId.
                                onFail(parseUploadLogsError(resp.StatusCode, resp.Message), resp.Message);
                            }
                        }
                    });
            // We don't want to use the cache, we are uploading anyway.
            request.DisableCache = true;
            // The writer in writeLogsToFileStream closes the first stream when disposed, so the
            // finished file is opened again as the upload body.
            request.UploadStream = new FileStream(filePath, FileMode.OpenOrCreate);
            request.MethodType = HTTPMethods.Post;
            request.EnableTimoutForStreaming = true;
            request.Timeout = TimeSpan.FromMinutes(10);
            request.ConnectTimeout = TimeSpan.FromMinutes(5);
            request.AddHeader("Content-Type", "application/json");
            _authorizationService.AuthorizeAndSendRequest(request, (result) =>
            {
                onFail(UploadLogsError.UnknownError, result.Message);
            });
        }
        /// <summary>
        /// Calls version 1 of the check endpoint and passes the "hasChanges" boolean from the JSON
        /// reply to onSuccess; onSuccess runs only on a successful response, and nothing is called
        /// otherwise.
        /// </summary>
        public void HasChangesOnServer(Guid logId, Action<bool> onSuccess)
        {
            if (_userSettings.UserId == 0)
                throw new Exception();
            string path = _serverUrl + "/app/sync/logs/1/check";
            if (logId != Guid.Empty)
                path += "?syncId=" + logId.ToString();
            HTTPRequest request = new HTTPRequest(new Uri(path), HTTPMethods.Get,
                (req, resp) =>
                {
                    if(resp != null && resp.IsSuccess)
                    {
                        onSuccess((bool)JToken.Parse(resp.DataAsText)["hasChanges"]);
                    }
                });
            request.MethodType = HTTPMethods.Get;
            _authorizationService.AuthorizeAndSendRequest(request, (result) =>
            {
            });
        }
        /// <summary>
        /// Calls version 2 of the check endpoint and passes the "logsToFetch" integer from the JSON
        /// reply to onSuccess.
        /// </summary>
        public void GetChangesOnServerCount(Guid logId, Action<int> onSuccess, Action<int,string> onFail)
        {
            if (_userSettings.UserId == 0)
                throw new Exception();
            string path = _serverUrl + "/app/sync/logs/2/check";
            if (logId != Guid.Empty)
                path += "?syncId=" + logId.ToString();
            HTTPRequest request = new HTTPRequest(new Uri(path), HTTPMethods.Get,
                (req, resp) =>
                {
                    if (resp != null && resp.IsSuccess)
                    {
                        onSuccess((int)JToken.Parse(resp.DataAsText)["logsToFetch"]);
                    }
                    else
                    {
                        // With no response at all, onFail receives status 0 and an empty message.
                        onFail(resp?.StatusCode ?? 0, resp?.Message ?? "");
                    }
                });
            request.MethodType = HTTPMethods.Get;
            _authorizationService.AuthorizeAndSendRequest(request, (result) =>
            {
                onFail(result.StatusCode, result.Message);
            });
        }
        /// <summary>
        /// Example: status 404 with "Log with id 7 does not exists" gives LogIdDoesNotEsist; a 404
        /// with any other text, or any other status, gives UnknownError.
        /// </summary>
        private GetLogsError parseGetLogsError(int errorCode,string message)
        {
            if(errorCode == 404 && message.Contains("does not exists") && message.Contains("Log with id"))
            {
                return GetLogsError.LogIdDoesNotEsist;
            }
            return GetLogsError.UnknownError;
        }
        /// <summary>
        /// The missing-id check comes first, so a message that matched both patterns would be
        /// reported as LogIdNotFound.
        /// </summary>
        private UploadLogsError parseUploadLogsError(int errorCode, string message)
        {
            if (errorCode == 404 && message.Contains("does not exists") && message.Contains("Log with id"))
            {
                return UploadLogsError.LogIdNotFound;
            }
            if(errorCode == 404 && message.Contains("is not last log"))
            {
                return UploadLogsError.LogIdNotMatchingTheLastLogId;
            }
            return UploadLogsError.UnknownError;
        }
        /// <summary>
        /// Maps one server JSON log object to a QueryableLog; a missing field makes the conversion
        /// throw, which GetLogs reports as UnknownError.
        /// </summary>
        private QueryableLog convertJTokenToQueryableLog(JToken token)
        {
            QueryableLog log = new QueryableLog();
            log.Id = token["syncId"].ToString();
            log.Type = (int)token["type"];
            log.TableName = token["tableName"].ToString();
            log.EntityKey = token["entityKey"].ToString();
            // creationDate arrives as Unix time in milliseconds and is stored as a UTC DateTime.
            log.CreationDate = GALLANIX.DateTimeHelper.FromUnixTimeStampInMilisecondsToUtcTime((long)token["creationDate"]);
            log.EntityType = token["entityType"].ToString();
            log.Data = token["data"].ToString();
            return log;
            
        }
        /// <summary>
        /// Writes the same field names that convertJTokenToQueryableLog reads, turning CreationDate
        /// back into Unix milliseconds.
        /// </summary>
        private string convertToJson(QueryableLog log)
        {
            var jobject = new JObject();
            jobject.Add("syncId", log.Id.ToString());
            jobject.Add("type", log.Type);
            jobject.Add("tableName", log.TableName);
            jobject.Add("entityKey", log.EntityKey);
            jobject.Add("creationDate", GALLANIX.DateTimeHelper.ToUnixTimeStampInMilisecondsFromUtc(log.CreationDate));
            jobject.Add("entityType", log.EntityType);
            jobject.Add("data", log.Data);
            return jobject.ToString();
        }
        /// <summary>
        /// Reads the JSON as a token stream so large responses are never fully loaded. The
        /// "utcTime" property gives the server time, and each element of any top-level array is
        /// read whole and added as a log. All additions are committed once, at the end.
        /// </summary>
        public FindAllResponse parseFindAllRespones(FileStream fs,LogRepository incomingLogRepository)
        {
            // If the response has no "utcTime" property, the returned time is Unix time zero.
            long utcTime = 0;
            using (var addLogCommand = incomingLogRepository.CreateAddLogCommand())
            {
                using (StreamReader sw = new StreamReader(fs))
                {
                    using (JsonReader reader = new JsonTextReader(sw))
                    {
                        while (reader.Read())
                        {
                            if (reader.TokenType == JsonToken.PropertyName && reader.Value as string == "utcTime")
                            {
                                reader.Read();
                                utcTime = (long)reader.Value;
                            }
                            if (reader.TokenType == JsonToken.StartArray)
                            {
                                // JToken.ReadFrom consumes the whole element, including any nested
                                // arrays, so the outer loop only sees arrays outside log objects.
                                while (reader.Read() && reader.TokenType != JsonToken.EndArray)
                                {
                                    JToken log = JToken.ReadFrom(reader);
                                    addLogCommand.Execute(convertJTokenToQueryableLog(log));
                                }
                            }
                        }
                        addLogCommand.Commit();
                        return new FindAllResponse() { UtcTime = GALLANIX.DateTimeHelper.FromUnixTimeStampInMilisecondsToUtcTime(utcTime) };
                    }
                }
            }
        }
        /// <summary>
        /// Writes the outgoing logs as one JSON array, reading the repository in pages of 1000
        /// ordered by OrderNumber.
        /// </summary>
        private void writeLogsToFileStream(FileStream fs,LogRepository outgoingLogrepository)
        {
            using (StreamWriter sw = new StreamWriter(fs))
            {
                using (JsonTextWriter writer = new JsonTextWriter(sw))
                {
                    writer.WriteStartArray();
                    long previousOrderNumber = 0;
                    // The highest OrderNumber marks the last element, the only one not followed by
                    // a comma; an empty repository gives 0 and the output is just "[]".
                    long lastOrderNumber = outgoingLogrepository.QueryQueryableLog("SELECT * FROM {0} ORDER BY OrderNumber DESC LIMIT 1").Select(x => x.OrderNumber).FirstOrDefault();
                    while(true)
                    {
                        // Each page starts after the last OrderNumber already written. Example:
                        // 2500 logs numbered 1 to 2500 are read as 1–1000, 1001–2000 and
                        // 2001–2500, then an empty page ends the loop.
                        var logs = outgoingLogrepository.QueryQueryableLog("SELECT * FROM {0} WHERE OrderNumber > @OrderNumber ORDER BY OrderNumber LIMIT @MaxRecords",new
                        {
                            OrderNumber = previousOrderNumber,
                            MaxRecords = 1000
                        });
                        if (logs.Count == 0)
                            break;
                        for(int i = 0;i < logs.Count;i++)
                        {
                            // WriteRaw copies the text unchanged and adds no separators, which is
                            // why commas are written by hand.
                            writer.WriteRaw(convertToJson(logs[i]));
                            if (logs[i].OrderNumber != lastOrderNumber)
                                writer.WriteRaw(",");
                        }
                        previousOrderNumber = logs.Last().OrderNumber;    
                    }
                    writer.WriteEndArray();
                }
            }
        }
        
        
    }
}
