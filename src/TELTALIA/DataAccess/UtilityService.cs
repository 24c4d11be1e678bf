/*
 * Wraps a set of server calls made with BestHTTP requests, plus a local data-archive helper. Each
 * call builds a JSON body with Newtonsoft where it needs one, then reports through onSuccess or
 * onFail inside the response callback. A null response is reported to onFail as status 503 with
 * "No internet connection.". Except for the version check, requests go through
 * authorizationService.AuthorizeAndSendRequest, whose failure callback forwards its StatusCode and
 * Message to onFail. ArchiveAllData zips the app data folder onto the desktop with SharpZipLib,
 * copying each file through addFileToZip.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using BestHTTP;
using TELTALIA.Models;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TELTALIA.DataAccess
{

    public class UtilityService
    {
        private readonly IAuthorizationService authorizationService;
        private readonly IHCVApplication application;

        public UtilityService(IAuthorizationService authorizationService, IHCVApplication application)
        {
            this.authorizationService = authorizationService;
            this.application = application;
        }

        /// <summary>
        /// Sent directly with Send, without authorization. Example: Windows and Coach send
        /// {"operatingSystem":"WINDOWS","applicationType":"COACH"}. Any enum value not listed here
        /// leaves its key out of the body.
        /// </summary>
        public void CheckApplicationVersion(Platform platform, ApplicationType applicationType, Action<string, int> onSuccess, Action<int, string> onFail)
        {
            var body = new Dictionary<string, object>();
            switch (platform)
            {
                case Platform.Android:
                    body.Add("operatingSystem", "ANDROID");
                    break;
                case Platform.iOs:
                    body.Add("operatingSystem", "IOS");
                    break;
                case Platform.Mac:
                    body.Add("operatingSystem", "MAC");
                    break;
                case Platform.Windows:
                    body.Add("operatingSystem", "WINDOWS");
                    break;
            }

            switch (applicationType)
            {
                case ApplicationType.Coach:
                    body.Add("applicationType", "COACH");
                    break;
                case ApplicationType.Player:
                    body.Add("applicationType", "PLAYER");
                    break;
            }

            var request = new HTTPRequest(new Uri(application.ServerURL + "/teltalia/version/latest/"), HTTPMethods.Post, (req, resp) =>
            {
                if (resp == null)
                {
                    if (onFail != null)
                    {
                        onFail(503, "No internet connection.");
                    }
                    return;
                }

                if (resp.IsSuccess)
                {
                    var parsedJson = JToken.Parse(resp.DataAsText);
                    var version = parsedJson["version"].ToString();
                    // If buildNumber does not parse as an int, onSuccess receives 0 for it.
                    int.TryParse(parsedJson["buildNumber"].ToString(), out var buildNumber);
                    if (onSuccess != null)
                    {
                        onSuccess(version, buildNumber);
                    }
                }
                else
                {
                    if (onFail != null)
                    {
                        onFail(resp.StatusCode, resp.Message);
                    }
                }
            });
            request.AddHeader("Content-Type", "application/json");
            request.RawData = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));
            request.Send();
        }

        /// <summary>
        /// Read-only result of GetExistingUsers; the values are set only through the constructor.
        /// </summary>
        public class ExistingUser
        {
            public int Id { get; private set; }

            public string Email { get; private set; }

            public ApplicationType ApplicationType { get; private set; }

            public ExistingUser(int id, string email, ApplicationType applicationType)
            {
                Id = id;
                Email = email;
                ApplicationType = applicationType;
            }
        }

        /// <summary>
        /// Posts {"emails": [...]} and turns the "users" array of the response into ExistingUser
        /// objects.
        /// </summary>
        public void GetExistingUsers(string[] emails, Action<IEnumerable<ExistingUser>> onSuccess, Action<int, string> onFail)
        {
            var body = new Dictionary<string, object>();
            body.Add("emails", emails);

            var request = new HTTPRequest(new Uri(application.ServerURL + "/app/sc/2/existing-users/"), HTTPMethods.Post, (req, resp) =>
            {
                if (resp == null)
                {
                    if (onFail != null)
                    {
                        onFail(503, "No internet connection.");
                    }
                    return;
                }

                if (resp.IsSuccess)
                {
                    var parsedJson = JToken.Parse(resp.DataAsText);
                    List<ExistingUser> result = new List<ExistingUser>();
                    foreach (var item in parsedJson["users"])
                    {
                        // Entries whose id does not parse as an int are skipped, not reported.
                        if (int.TryParse(item["id"].ToString(), out var id))
                        {
                            ApplicationType application = ApplicationType.None;
                            // "PRO" maps to Coach and "PLAYER" to Player; any other rightsLevel,
                            // for example "ADMIN", gives ApplicationType.None.
                            switch (item["rightsLevel"].ToString())
                            {
                                case "PRO":
                                    application = ApplicationType.Coach;
                                    break;
                                case "PLAYER":
                                    application = ApplicationType.Player;
                                    break;
                            }
                            result.Add(new ExistingUser(id, item["email"].ToString(), application));
                        }
                    }

                    if (onSuccess != null)
                    {
                        onSuccess(result);
                    }
                }
                else
                {
                    if (onFail != null)
                    {
                        onFail(resp.StatusCode, resp.Message);
                    }
                }
            });
            request.AddHeader("Content-Type", "application/json");
            request.RawData = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));
            // If authorization fails, the request's own callback is not what reports it; this
            // handler passes the failure's status and message to onFail.
            authorizationService.AuthorizeAndSendRequest(request, result =>
            {
                if (onFail != null)
                {
                    onFail(result.StatusCode, result.Message);
                }
            });
        }

        /// <summary>
        /// Posts {"email": ..., "userId": ...}; a successful response carries no data to the
        /// caller.
        /// </summary>
        public void SendInvitation(string email, int userId, Action onSuccess, Action<int, string> onFail)
        {
            var body = new Dictionary<string, object>();
            body.Add("email", email);
            body.Add("userId", userId);

            var request = new HTTPRequest(new Uri(application.ServerURL + "/app/sc/2/invite/"), HTTPMethods.Post, (req, resp) =>
            {
                if (resp == null)
                {
                    if (onFail != null)
                    {
                        onFail(503, "No internet connection.");
                    }
                    return;
                }

                if (resp.IsSuccess)
                {
                    if (onSuccess != null)
                    {
                        onSuccess();
                    }
                }
                else
                {
                    if (onFail != null)
                    {
                        onFail(resp.StatusCode, resp.Message);
                    }
                }
            });
            request.AddHeader("Content-Type", "application/json");
            request.RawData = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));
            authorizationService.AuthorizeAndSendRequest(request, result =>
            {
                onFail(result.StatusCode, result.Message);
            });
        }

        /// <summary>
        /// Writes teltalia-data.zip to the desktop and overwrites any file already there. The report
        /// callback must not be null.
        /// </summary>
        public async Task ArchiveAllData(Action<string> report, bool skipFilesFolder = true)
        {
            // The same name is used for the output file and to exclude matching files from the
            // archive, so an earlier copy under the app data folder is not zipped.
            string outupFileName = "teltalia-data.zip";
            var outputPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), outupFileName);
            report($"Creating file at {outputPath}");

            // Every file under AppDataFolder, at any depth, is paired with its relative path.
            // Paths under Unity are always dropped. Paths under files are dropped unless
            // skipFilesFolder is false.
            var filesToZip = Directory.GetFiles(this.application.AppDataFolder, "*", SearchOption.AllDirectories)
                .Select(f => new { FullPath = f, RelativePath = Path.GetRelativePath(this.application.AppDataFolder, f) })
                .Where(f => f.RelativePath.Contains(outupFileName) == false)
                .Where(f => f.RelativePath.StartsWith($"Unity{Path.DirectorySeparatorChar}") == false)
                .Where(f => skipFilesFolder == false || (
                    f.RelativePath.StartsWith($"files{Path.DirectorySeparatorChar}") == false &&
                    f.RelativePath.StartsWith($"files{Path.DirectorySeparatorChar}") == false)
                )
                .ToList();
            report($"Zip {filesToZip.Count} files.");

            // The zip stream wraps the file stream, so both stay open until the inner using block
            // has finished the archive.
            using (var fZip = File.Create(outputPath))
            {
                using (var zipOStream = new ZipOutputStream(fZip))
                {
                    for (int i = 0; i < filesToZip.Count; i++)
                    {
                        // Progress is numbered from 1; with three files the messages read 1/3, 2/3
                        // and 3/3.
                        report($"[Progress] Adding {i + 1}/{filesToZip.Count} files to zip. Adding {filesToZip[i].RelativePath}.");
                        await addFileToZip(zipOStream, filesToZip[i].FullPath, filesToZip[i].RelativePath);
                    }

                    report($"Compressing...");
                    await System.Threading.Tasks.Task.Delay(100);
                    // Finish completes the zip archive before the streams are disposed.
                    zipOStream.Finish();
                }
            }

            report($"Zip file created!");
        }

        /// <summary>
        /// Adds a new entry for the file and copies its content into the open zip stream.
        /// </summary>
        private static async Task addFileToZip(ZipOutputStream zipOStream, string filePath, string fileRelativePath)
        {
            // CleanName turns the relative path into zip entry form, with forward slashes and no
            // rooted prefix.
            var zipEntry = new ZipEntry(ZipEntry.CleanName(fileRelativePath));
            zipOStream.PutNextEntry(zipEntry);
            FileStream fs = File.OpenRead(filePath);
            try
            {
                byte[] transferBuffer = new byte[1024];
                int count;
                // Copies the file in 1024-byte chunks. The last pass reads 0 bytes and writes
                // nothing before the loop ends.
                do
                {

                    count = await fs.ReadAsync(transferBuffer, 0, transferBuffer.Length);
                    zipOStream.Write(transferBuffer, 0, count);
                }
                while (count > 0);
            }
            finally
            {
                // The source file is closed even if a read or write throws, and the exception
                // still reaches ArchiveAllData.
                fs.Close();
            }
        }

        /// <summary>
        /// Schedules a callback on GALLANIX.MainThreadTaskScheduler that passes a fixed, built-in
        /// list of six entries to onSuccess. No request is sent, and onFail is not called.
        /// </summary>
        public void GetVideoTutorials(Action<List<VideoTutorial>> onSuccess, Action<int, string> onFail)
        {
            GALLANIX.MainThreadTaskScheduler.ScheduleTask(() =>
            {
                onSuccess(new List<VideoTutorial>()
                {
                   new VideoTutorial(){
                       Title = "test 1",
                       VideoUrl =   "https://bitdash-a.akamaihd.net/content/sintel/hls/playlist.m3u8",
                       ThumbnailUrl = "https://www.gstatic.com/webp/gallery3/1.sm.png",
                       Description = "Topics \n\n - Create objects\n - Asnimate\n - Save drills",
                       Tags = new string[] { "test1" },
                       SubtitleUrl = ""
                   },
                   new VideoTutorial(){
                       Title = "test 2",
                       VideoUrl =   "http://clips.vorwaerts-gmbh.de/VfE_html5.mp4",
                       ThumbnailUrl = "https://www.gstatic.com/webp/gallery/4.sm.jpg",
                       Tags = new string[] { "test2" },
                       Description = "Topics \n\n - Create objects\n - Asnimate\n - Save drills",
                       SubtitleUrl = ""
                   },
                   new VideoTutorial(){
                       Title = "test 1",
                       VideoUrl =   "http://techslides.com/demos/sample-videos/small.mp4",
                       ThumbnailUrl = "https://www.gstatic.com/webp/gallery3/1.sm.png",
                       Description = "Topics \n\n - Create objects\n - Asnimate\n - Save drills",
                       Tags = new string[] { "test1" },
                       SubtitleUrl = ""
                   },
                   new VideoTutorial(){
                       Title = "test 2",
                       VideoUrl =   "http://clips.vorwaerts-gmbh.de/VfE_html5.mp4",
                       ThumbnailUrl = "https://www.gstatic.com/webp/gallery/4.sm.jpg",
                       Tags = new string[] { "test2" },
                       Description = "Topics \n\n - Create objects\n - Asnimate\n - Save drills",
                       SubtitleUrl = ""
                   },
                   new VideoTutorial(){
                       Title = "test 1",
                       VideoUrl =   "http://techslides.com/demos/sample-videos/small.mp4",
                       ThumbnailUrl = "https://www.gstatic.com/webp/gallery3/1.sm.png",
                       Tags = new string[] { "test1" },
                       SubtitleUrl = "",
                       Description = "Topics \n\n - Create objects\n - Asnimate\n - Save drills"
                   },
                   new VideoTutorial(){
                       Title = "test 2",
                       VideoUrl =   "https://mnmedias.api.telequebec.tv/m3u8/29880.m3u8",
                       ThumbnailUrl = "https://www.gstatic.com/webp/gallery/4.sm.jpg",
                       Tags = new string[] { "test2" },
                       SubtitleUrl = "",
                       Description = "Topics \n\n - Create objects\n - Asnimate\n - Save drills"
                   }
                });
            }, 1000);
        }

        /// <summary>
        /// Asks whether the current user has agreed to newsletters with an authorized GET.
        /// </summary>
        public void HasUserAgreedToReceiveNewsletters(Action<bool> onSuccess, Action<int, string> onFail)
        {
            var request = new HTTPRequest(new Uri(application.ServerURL + "/app/user/newsletter"), HTTPMethods.Get, (req, resp) =>
            {
                if (resp == null)
                {
                    if (onFail != null)
                    {
                        onFail(503, "No internet connection.");
                    }
                    return;
                }

                if (resp.IsSuccess)
                {
                    if (onSuccess != null)
                    {
                        // bool.Parse accepts only "true" or "false", ignoring case and surrounding
                        // whitespace; any other body throws inside this callback.
                        onSuccess(bool.Parse(resp.DataAsText));
                    }
                }
                else
                {
                    if (onFail != null)
                    {
                        onFail(resp.StatusCode, resp.Message);
                    }
                }
            });
            authorizationService.AuthorizeAndSendRequest(request, result =>
            {
                onFail(result.StatusCode, result.Message);
            });
        }

        /// <summary>
        /// Records the user's newsletter consent with an authorized PUT and no body. The ?.Invoke
        /// calls act like the null checks in the other methods.
        /// </summary>
        public void UserHasConfirmedToReceiveNewsletter(Action onSuccess, Action<int, string> onFail)
        {
            var request = new HTTPRequest(new Uri(application.ServerURL + "/app/user/newsletter"), HTTPMethods.Put, (req, resp) =>
            {
                if (resp == null)
                {
                    onFail?.Invoke(503, "No internet connection.");
                    return;
                }

                if (resp.IsSuccess)
                {
                    onSuccess?.Invoke();
                }
                else
                {
                   onFail?.Invoke(resp.StatusCode, resp.Message);
                }
            });
            // An authorization failure is passed to onFail with its status and message.
            authorizationService.AuthorizeAndSendRequest(request, result =>
            {
                onFail(result.StatusCode, result.Message);
            });
        }
    }
}
