/*
 * Talks to the shop server over HTTP and hands every result back through callbacks. Each public
 * method builds a BestHTTP request against application.ServerURL and, in its response handler,
 * sorts the outcome three ways: no response, a successful status with parsed data, or an error
 * status with the server's message. All requests except the public shop listing are sent through
 * authorizationService. The private jToken helpers turn reply JSON into Article and ArticleGroup
 * objects, and packageToJObject builds the request body for package writes. The store-purchase
 * calls also have Task-returning twins built on TaskCompletionSource. Upload and package download
 * register with a CancelationToken after sending, so they can be aborted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Microsoft.Extensions.Logging;

using BestHTTP;
using BestHTTP.Cookies;
using TELTALIA.Models;
using OneOf;
using GALLANIX;
using UnityEngine;
using TELTALIA.Helpers;

namespace TELTALIA.DataAccess
{
    /// <summary>
    /// Holds only the injected services and keeps no per-call state, so calls are independent of
    /// one another. Every outcome reaches the caller only through the callbacks passed to each
    /// method.
    /// </summary>
    public class ShopService
    {
        /// <summary>
        /// Result of the Async purchase wrappers. Success is always paired with status 200. A
        /// failure carries the server's status code, or 0 when no response arrived at all.
        /// </summary>
        public class Response
        {
            public Response(bool isSuccess, int statusCode)
            {
                IsSuccess = isSuccess;
                StatusCode = statusCode;
            }

            public bool IsSuccess { get; private set; }
            public int StatusCode { get; private set; }
        }

        private readonly IAuthorizationService authorizationService;
        private readonly ISceneRepository sceneRepository;
        private readonly IUserSettings userSettings;
        private readonly IHCVApplication application;
        private readonly ILogger logger;

        public ShopService(
            IAuthorizationService authorizationService,
            ISceneRepository sceneRepository,
            IHCVApplication application,
            ILogger logger,
            IUserSettings userSettings)
        {
            this.authorizationService = authorizationService;
            this.sceneRepository = sceneRepository;
            this.application = application;
            this.logger = logger;
            this.userSettings = userSettings;
        }

        public void UploadScene(
            Scene scene,
            int userId,
            int? organisationUid,
            CancelationToken cancelationToken,
            Action<int> onSuccess,
            Action<int, string> onFail,
            Action<long, long> onProgress
            )
        {
            // organisationUid is nullable, and a null concatenates as an empty string, giving
            // ".../app/organisation//user/...". With organisationUid 7 and userId 42 the URL ends
            // "/app/organisation/7/user/42/scene/upload".
            string url = application.ServerURL + "/app/organisation/" + organisationUid + "/user/" + userId + "/scene/upload";

            // The scene is packed into an archive file in the temporary folder before the request
            // is built. That file's path becomes the upload stream below.
            string zippedSceneFilePath = ArchiveHelper.GenerateArchiveForScene(scene, userId, sceneRepository, application.TemporaryFolderPath);


            var request = new HTTPRequest(new Uri(url), HTTPMethods.Post, (req, resp) =>
            {
                // A null response means nothing came back from the server. It is reported as 503
                // with a fixed message, not a real server code.
                if (resp == null)
                {
                    onFail?.Invoke(503, "No internet connection.");
                    return;
                }

                if (resp.IsSuccess)
                {
                    // onSuccess fires only when the whole body parses as an integer, so a body of
                    // "1234" gives onSuccess(1234). A JSON body goes to onFail with the success
                    // status code. If onSuccess is null, a successful response triggers no
                    // callback at all, including onFail.
                    if (onSuccess != null)
                    {
                        if (int.TryParse(resp.DataAsText, out int result))
                        {
                            onSuccess(result);
                        }
                        else
                        {
                            if (onFail != null)
                            {
                                onFail(resp.StatusCode, "The response is in the wrong format");
                            }
                        }
                    }
                }
                else
                {
                    logger.LogWarning("There was an error on " + url + ". The error is: " + resp.Message);
                    
                    onFail?.Invoke(resp.StatusCode, resp.Message);
                }
            });
            request.MethodType = HTTPMethods.Post;

            // Keeps BestHTTP's cache out of this request, so the upload result comes from the
            // server and not from a stored response.
            request.DisableCache = true;

            // The body is streamed from the archive file instead of being read into memory. The
            // FileStream is opened here and owned by the request from this point on.
            request.UploadStream = new FileStream(zippedSceneFilePath, FileMode.Open);

            // Byte counts are forwarded unchanged. For example, uploaded 512000 of total 2048000
            // means a quarter of the archive has been sent.
            request.OnUploadProgress += (HTTPRequest myRequest, long uploaded, long total) =>
            {
                onProgress?.Invoke(uploaded, total);
            };


            // The authorization service performs the actual send. The status code and message from
            // its result callback go straight to onFail, so onFail must be non-null for this path.
            authorizationService.AuthorizeAndSendRequest(request, result =>
            {
                onFail(result.StatusCode, result.Message);
            });
            // The token is registered only after sending. Cancelling aborts the in-flight request
            // and then calls the completion delegate the token supplies, which tells the canceller
            // the abort has been issued.
            cancelationToken.Register(cancelationCompleted =>
            {
                request.Abort();
                cancelationCompleted();
            });
        }

        /// <summary>
        /// Fetches the full shop listing. The constructor is given no method, and request.Send is
        /// called directly, so this class attaches no authorization to this request.
        /// </summary>
        public void GetDrillStoreArticles(Action<IEnumerable<Article>> onSuccess, Action<int, string> onFail)
        {
            var request = new HTTPRequest(new Uri(application.ServerURL + "/app/articles/shop"), (req, resp) =>
            {
                if (resp == null)
                {
                    onFail?.Invoke(503, "No internet connection.");
                    return;
                }

                if (resp.IsSuccess)
                {
                    var articles = new List<Article>();

                    // A parse error at any element ends the loop, and the error is logged with the
                    // raw body. onSuccess still receives the articles parsed before the error, so
                    // a malformed third element yields a list of two.
                    try
                    {
                        var jsonArray = JArray.Parse(resp.DataAsText);
                        foreach (var item in jsonArray)
                        {
                            articles.Add(jTokenToArticle(item));
                        }
                    }
                    catch (Exception error)
                    {
                        logger.LogError(error, "Error parsing data: " + resp.DataAsText);
                    }
                    onSuccess?.Invoke(articles);
                }
                else
                {
                    onFail?.Invoke(resp.StatusCode, resp.Message);
                }
            });
            request.Send();
        }

        /// <summary>
        /// Picks the endpoint by application type. Coach uses "/app/articles/shop", and every other
        /// type uses "/app/articles/shop/player". Both add the settings' user id as the "user"
        /// query value, so user 42 gives "?user=42".
        /// </summary>
        public void GetAvailableDrillStoreArticles(ApplicationType applicationType, Action<IEnumerable<Article>> onSuccess, Action<int, string> onFail)
        {
            string url = null;
            if (applicationType == ApplicationType.Coach)
            {
                url = application.ServerURL + "/app/articles/shop?user=" + userSettings.UserId.ToString() ;
            }
            else
            {
                url = application.ServerURL + "/app/articles/shop/player?user=" + userSettings.UserId.ToString();
            }

            var request = new HTTPRequest(new Uri(url), HTTPMethods.Get, (req, resp) =>
            {
                if (resp == null)
                {
                    onFail?.Invoke(503, "No internet connection.");
                    return;
                }

                if (resp.IsSuccess)
                {
                    var articles = new List<Article>();

                    // Follows the same partial-result rule as the shop listing: a malformed
                    // element stops parsing, and the list built so far is still delivered to
                    // onSuccess.
                    try
                    {
                        var jsonArray = JArray.Parse(resp.DataAsText);
                        foreach (var item in jsonArray)
                        {
                            articles.Add(jTokenToArticle(item));
                        }
                    }
                    catch (Exception error)
                    {
                        logger.LogError(error, "Error parsing data: " + resp.DataAsText);
                    }
                    onSuccess?.Invoke(articles);
                }
                else
                {
                    onFail?.Invoke(resp.StatusCode, resp.Message);
                }
            });

            authorizationService.AuthorizeAndSendRequest(request, result =>
            {
                onFail(result.StatusCode, result.Message);
            });
        }

        /// <summary>
        /// Each reply element becomes a tuple of its position within its parent, the parent group
        /// id (0 when absent) and either an Article or an ArticleGroup. Together these let the flat
        /// list be regrouped by the middle value.
        /// </summary>
        public void GetAvailableArticlesInOrganisation(
            int organisationId,
            Action<IEnumerable<(int orderInGroup, int groupId, OneOf<Article, ArticleGroup> articleOrGroup)>> onSuccess,
            Action<int, string> onFail)
        {
            var request = new HTTPRequest(new Uri(application.ServerURL + $"/app/organisation/{organisationId}/articles-grouped-2"),
                HTTPMethods.Get, (req, resp) =>
            {
                if (resp == null)
                {
                    onFail?.Invoke(503, "No internet connection.");
                    return;
                }

                if (resp.IsSuccess)
                {
                    List<(int orderInGroup, int groupId, OneOf<Article, ArticleGroup> articleOrGroup)> articles =
                        new List<(int orderInGroup, int groupId, OneOf<Article, ArticleGroup> articleOrGroup)>();
                    // jTokenToArticleOrArticleGroup throws on an unknown "type", which ends this
                    // loop. Unlike the other list readers, the log here leaves out the body. The
                    // partial list is still passed to onSuccess.
                    try
                    {
                        var jsonArray = JArray.Parse(resp.DataAsText);
                        foreach (var item in jsonArray)
                        {
                            articles.Add(jTokenToArticleOrArticleGroup(item));
                        }
                    }
                    catch (Exception error)
                    {
                        logger.LogError(error, "Error parsing data");
                    }
                    onSuccess?.Invoke(articles);
                }
                else
                {
                    onFail?.Invoke(resp.StatusCode, resp.Message);
                }
            });

            authorizationService.AuthorizeAndSendRequest(request, result =>
            {
                onFail(result.StatusCode, result.Message);
            });
        }

        /// <summary>
        /// Searches depth-first for a group whose Uid matches. A matching ArticleGroup returns at
        /// once. Any other group has its Articles2 searched recursively before the loop moves on,
        /// and Article entries are skipped. Returns null when nothing matches, including for an
        /// empty sequence. For example, searching [Article, Group 3 containing Group 9] for 9 skips
        /// the article, recurses into group 3 and returns group 9.
        /// </summary>
        private ArticleGroup GetGroupById(long articleId, IEnumerable<OneOf<Article, ArticleGroup>> articles)
        {
            foreach (OneOf<Article, ArticleGroup> item in articles)
            {
                if (item.IsT1 && item.AsT1.Uid == articleId)
                {
                    return item.AsT1;
                }
                if (item.IsT1)
                {
                    var foundItem = GetGroupById(articleId, item.AsT1.Articles2);

                    if (foundItem != null)
                    {
                        return foundItem;
                    }
                }
                
            }
            return null;
        }


        public void DownloadPackage(Article article, CancelationToken cancelationToken, Action<string> onSuccess, Action<int, string> onFail, Action<int, int> onProgress)
        {
            // Path.GetRandomFileName gives each download its own file name in the temporary
            // folder, so repeated downloads don't write to the same file.
            string downloadTarget = application.TemporaryFolderPath + "/downloadedArticle" + Path.GetRandomFileName();

            // HTTPUtilities builds the request from the article's uid, the target path and all
            // three callbacks, so this method only handles authorization and cancellation.
            var request = HTTPUtilities.CreateDownloadFileRequestFromUrl(
                application.ServerURL + "/app/teltalia/1/shop/package/download/" + article.Uid, downloadTarget, onSuccess, onFail, onProgress);

            authorizationService.AuthorizeAndSendRequest(request, result =>
            {
                onFail(result.StatusCode, result.Message);
            });
            // Cancellation works as in UploadScene: the request is aborted, then the token's
            // completion delegate is called.
            cancelationToken.Register(cancelationCompleted =>
            {
                request.Abort();
                cancelationCompleted();
            });
        }

        /// <summary>
        /// Sends a PUT whose JSON body holds organisationId and name, and parses the reply as a
        /// single article. Failures here carry only a message and never a status code, including
        /// authorization failures.
        /// </summary>
        public void CreatePackage(int organisationId, string name, Action<Article> onSuccess, Action<string> onFail)
        {
            var request = new HTTPRequest(new Uri(application.ServerURL + "/app/article/create"), (req, resp) =>
            {

                if (resp == null)
                {
                    onFail?.Invoke("No internet connection.");
                    return;
                }

                if (resp.IsSuccess)
                {
                    Debug.Log("Response from server: " + resp.DataAsText);
                    var package = jTokenToArticle(JToken.Parse(resp.DataAsText));
                    package.OrganisationUid = organisationId;
                    onSuccess?.Invoke(package);
                }
                else
                {
                    Debug.Log("Error from server " + resp.Message);
                    onFail?.Invoke(resp.Message);
                }
            });

            request.MethodType = HTTPMethods.Put;

            request.AddHeader("Content-Type", "application/json");

            JObject requestData = new JObject();
            requestData.Add("organisationId", organisationId);
            requestData.Add("name", name);
            request.RawData = Encoding.UTF8.GetBytes(requestData.ToString());

            authorizationService.AuthorizeAndSendRequest(request, result =>
            {
                onFail(result.Message);
            });
        }

        /// <summary>
        /// Writes the package to "/app/article" with no scenes and the given group id. The reply's
        /// "epochSecond" value is converted by DateTimeHelper and handed to onSuccess as the
        /// server's time.
        /// </summary>
        public void AddArticleToGroup(Package package, Article article, int groupId, Action<DateTime> onSuccess, Action<string> onFail)
        {
            var request = new HTTPRequest(new Uri(application.ServerURL + "/app/article"), (req, resp) =>
            {

                if (resp == null)
                {
                    onFail?.Invoke("No internet connection.");
                    return;
                }

                if (resp.IsSuccess)
                {
                    Debug.Log("Response from server: " + resp.DataAsText);
                    DateTime serverDateTime = DateTimeHelper.FromUnixTimeStampToUtcTime((long)JObject.Parse(resp.DataAsText)["epochSecond"]);
                    onSuccess?.Invoke(serverDateTime);
                }
                else
                {
                    onFail?.Invoke(resp.Message);
                }
            });

            request.MethodType = HTTPMethods.Post;

            request.AddHeader("Content-Type", "application/json");

            // Passing an empty scene list makes "scenes" an empty array in the body, and groupId
            // adds the "groupId" key. UpdatePackage sends the same shape with real scenes and no
            // groupId.
            request.RawData = Encoding.UTF8.GetBytes(packageToJObject(package, article, new List<SceneInPackage>(), groupId).ToString());

            authorizationService.AuthorizeAndSendRequest(request, result =>
            {
                onFail(result.Message);
            });
        }

        /// <summary>
        /// Posts a Google Play package purchase (token, bundle name and Play article id) for the
        /// server to record. A null response reports status 0 rather than the 503 used by the read
        /// methods, and logs the request's exception when one was recorded.
        /// </summary>
        public void CompletePackagePurchaseForPlayStore(
            string purchaseToken, string appBundleName, string googlePlayArticleId, Action onSuccess, Action<int, string> onFail)
        {
            // Logs a fixed placeholder in place of the purchase token, so the token itself never
            // reaches the log.
            Debug.Log("PurchuasePackageFromPlayStore purchaseToken: <redacted>");
            Debug.Log("PurchuasePackageFromPlayStore googlePlayArticleId: " + googlePlayArticleId);

            var request = new HTTPRequest(new Uri($"{application.ServerURL }/app/purchase/android/package"), (req, resp) =>
            {

                if (resp == null)
                {
                    if (req.Exception != null)
                    {
                        Debug.LogException(req.Exception);
                    }
                    onFail?.Invoke(0, "Error while trying to connect to server.");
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
            JObject requestData = new JObject();
            requestData["purchaseToken"] = purchaseToken;
            requestData["appBundleName"] = appBundleName;
            requestData["googlePlayArticleId"] = googlePlayArticleId;

            request.MethodType = HTTPMethods.Post;
            request.AddHeader("Content-Type", "application/json");
            request.RawData = Encoding.UTF8.GetBytes(requestData.ToString());

            authorizationService.AuthorizeAndSendRequest(request, result =>
            {
                onFail(result.StatusCode, result.Message);
            });

        }

        /// <summary>
        /// Adapts the callback version into a Task. Success completes it with Response(true, 200),
        /// and any failure completes it with Response(false, code), dropping the message. A missing
        /// response therefore surfaces as code 0.
        /// </summary>
        public Task<Response> CompletePackagePurchaseForPlayStoreAsync(string purchaseToken, string appBundleName, string googlePlaySubscriptionId)
        {
            var tcs = new TaskCompletionSource<Response>();

            CompletePackagePurchaseForPlayStore(purchaseToken, appBundleName, googlePlaySubscriptionId,
                () => tcs.SetResult(new Response(true, 200)),
                (code, _) => tcs.SetResult(new Response(false, code)));

            return tcs.Task;
        }

        /// <summary>
        /// Follows the same flow as the package purchase but posts to the subscription endpoint
        /// with "googlePlaySubscriptionId" in the body. It also logs the bundle name and the
        /// server's error message on failure.
        /// </summary>
        public void CompleteSubscriptionPurchaseForPlayStore(
            string purchaseToken, string appBundleName, string googlePlaySubscriptionId, Action onSuccess, Action<int, string> onFail)
        {
            Debug.Log("PurchuasePackageFromPlayStore purchaseToken: <redacted>");
            Debug.Log("PurchuasePackageFromPlayStore googlePlaySubscriptionId: " + googlePlaySubscriptionId);
            Debug.Log("PurchuasePackageFromPlayStore appBundleName: " + appBundleName);

            var request = new HTTPRequest(new Uri($"{application.ServerURL }/app/purchase/android/subscription"), (req, resp) =>
            {
                if (resp == null)
                {
                    if (req.Exception != null)
                    {
                        Debug.LogException(req.Exception);
                    }
                    onFail?.Invoke(0, "Error while trying to connect to server.");
                    return;
                }

                if (resp.IsSuccess)
                {
                    onSuccess?.Invoke();
                }
                else
                {
                    Debug.Log("CompleteSubscriptionPurchaseForPlayStore error: " + resp.Message);
                    onFail?.Invoke(resp.StatusCode, resp.Message);
                }
            });
            // The body keys are read by the server by name. For example, token "t", bundle "b" and
            // id "s" serialize as
            // {"purchaseToken":"t","appBundleName":"b","googlePlaySubscriptionId":"s"}.
            JObject requestData = new JObject();
            requestData["purchaseToken"] = purchaseToken;
            requestData["appBundleName"] = appBundleName;
            requestData["googlePlaySubscriptionId"] = googlePlaySubscriptionId;

            request.MethodType = HTTPMethods.Post;
            request.AddHeader("Content-Type", "application/json");
            request.RawData = Encoding.UTF8.GetBytes(requestData.ToString());

            authorizationService.AuthorizeAndSendRequest(request, result =>
            {
                onFail(result.StatusCode, result.Message);
            });

        }

        /// <summary>
        /// Wraps the subscription call the same way as the package wrapper: 200 on success, and the
        /// failure status or 0 otherwise.
        /// </summary>
        public Task<Response> CompleteSubscriptionPurchaseForPlayStoreAsync(string purchaseToken, string appBundleName, string googlePlaySubscriptionId)
        {
            var tcs = new TaskCompletionSource<Response>();

            CompleteSubscriptionPurchaseForPlayStore(purchaseToken, appBundleName, googlePlaySubscriptionId,
                () => tcs.SetResult(new Response(true, 200)),
                (code, _) => tcs.SetResult(new Response(false, code)));

            return tcs.Task;
        }

        /// <summary>
        /// Posts an App Store package purchase, sending the receipt and the store article id in the
        /// JSON body. The response is mapped the same way as the Play Store calls, with 0 for no
        /// response.
        /// </summary>
        public void CompletePackagePurchaseForAppleStore(
            string receiptData, string appleStoreArticleId, Action onSuccess, Action<int, string> onFail)
        {
            Debug.Log("PurchuasePackageFromPlayStore purchaseToken: <redacted>");
            Debug.Log("PurchuasePackageFromPlayStore googlePlayArticleId: " + appleStoreArticleId);

            var request = new HTTPRequest(new Uri($"{application.ServerURL }/app/purchase/ios/package"), (req, resp) =>
            {

                if (resp == null)
                {
                    if (req.Exception != null)
                    {
                        Debug.LogException(req.Exception);
                    }
                    onFail?.Invoke(0, "Error while trying to connect to server.");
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
            JObject requestData = new JObject();
            requestData["receipt"] = receiptData;
            requestData["appleStoreArticleId"] = appleStoreArticleId;

            request.MethodType = HTTPMethods.Post;
            request.AddHeader("Content-Type", "application/json");
            request.RawData = Encoding.UTF8.GetBytes(requestData.ToString());

            authorizationService.AuthorizeAndSendRequest(request, result =>
            {
                onFail(result.StatusCode, result.Message);
            });

        }

        /// <summary>
        /// Completes the task once, with Response(true, 200) or Response(false, code), from
        /// whichever callback the underlying call invokes.
        /// </summary>
        public Task<Response> CompletePackagePurchaseForAppleStoreAsync(string receiptData, string appleStoreArticleId)
        {
            var tcs = new TaskCompletionSource<Response>();

            CompletePackagePurchaseForAppleStore(receiptData, appleStoreArticleId,
                () => tcs.SetResult(new Response(true, 200)),
                (code, _) => tcs.SetResult(new Response(false, code)));

            return tcs.Task;
        }

        /// <summary>
        /// Posts an App Store subscription, sending the receipt and the transaction id. Failures
        /// log the server's message before onFail is called.
        /// </summary>
        public void CompleteSubscriptionPurchaseForAppleStore(
            string receiptData, string appleTransactionId, Action onSuccess, Action<int, string> onFail)
        {
            Debug.Log("PurchuasePackageFromPlayStore purchaseToken: <redacted>");

            var request = new HTTPRequest(new Uri($"{application.ServerURL }/app/purchase/ios/subscription"), (req, resp) =>
            {
                if (resp == null)
                {
                    if (req.Exception != null)
                    {
                        Debug.LogException(req.Exception);
                    }
                    onFail?.Invoke(0, "Error while trying to connect to server.");
                    return;
                }

                if (resp.IsSuccess)
                {
                    onSuccess?.Invoke();
                }
                else
                {
                    Debug.Log("CompleteSubscriptionPurchaseForAppleStore error:" + resp.Message);
                    onFail?.Invoke(resp.StatusCode, resp.Message);
                }
            });
            JObject requestData = new JObject();
            requestData["receipt"] = receiptData;
            requestData["appleTransactionId "] = appleTransactionId;

            request.MethodType = HTTPMethods.Post;
            request.AddHeader("Content-Type", "application/json");
            request.RawData = Encoding.UTF8.GetBytes(requestData.ToString());

            authorizationService.AuthorizeAndSendRequest(request, result =>
            {
                onFail(result.StatusCode, result.Message);
            });

        }

        /// <summary>
        /// Wraps the App Store subscription call into a Response in the same way as the other
        /// purchase wrappers.
        /// </summary>
        public Task<Response> CompleteSubscriptionPurchaseForAppleStoreAsync(string receiptData, string appleStoreArticleId)
        {
            var tcs = new TaskCompletionSource<Response>();

            CompleteSubscriptionPurchaseForAppleStore(receiptData,  appleStoreArticleId,
                () => tcs.SetResult(new Response(true, 200)),
                (code, _) => tcs.SetResult(new Response(false, code)));

            return tcs.Task;
        }



        /// <summary>
        /// Writes the full package, including each scene's uid and minutes, to "/app/article"
        /// without a group id. The reply is read like AddArticleToGroup's, with "epochSecond"
        /// turned into the server time for onSuccess.
        /// </summary>
        public void UpdatePackage(Package package, Article article, IEnumerable<SceneInPackage> scenes, Action<DateTime> onSuccess, Action<string> onFail)
        {
            var request = new HTTPRequest(new Uri(application.ServerURL + "/app/article"), (req, resp) =>
            {

                if (resp == null)
                {
                    onFail?.Invoke("No internet connection.");
                    return;
                }

                if (resp.IsSuccess)
                {
                    Debug.Log("Response from server: " + resp.DataAsText);
                    DateTime serverDateTime = DateTimeHelper.FromUnixTimeStampToUtcTime((long)JObject.Parse(resp.DataAsText)["epochSecond"]);
                    onSuccess?.Invoke(serverDateTime);
                }
                else
                {
                    onFail?.Invoke(resp.Message);
                }
            });

            request.MethodType = HTTPMethods.Post;

            request.AddHeader("Content-Type", "application/json");

            // packageToJObject takes productionReady from the article and every other field from
            // the package, so both objects must describe the same item.
            request.RawData = Encoding.UTF8.GetBytes(packageToJObject(package, article, scenes).ToString());

            authorizationService.AuthorizeAndSendRequest(request, result =>
            {
                onFail(result.Message);
            });
        }

        /// <summary>
        /// Downloads one scene to a random file in the temporary folder, using the same download
        /// helper as DownloadPackage. There is no cancellation hook, and authorization failures
        /// reach onFail as a message only.
        /// </summary>
        public void DownloadScene(long sceneUid, System.Action<string> onSuccess, System.Action<string> onFail, System.Action<int, int> onProgress)
        {

            string downloadTarget = application.TemporaryFolderPath + "/downloadedScene" + Path.GetRandomFileName();

            var request = HTTPUtilities.CreateDownloadFileRequestFromUrl($"{application.ServerURL }/app/teltalia/1/shop/scene/download/" + sceneUid, downloadTarget, onSuccess, onFail, onProgress);

            // Turns on BestHTTP's timeout for the streamed body, which DownloadPackage leaves at
            // its default.
            request.EnableTimoutForStreaming = true;

            authorizationService.AuthorizeAndSendRequest(request, result =>
            {
                onFail(result.Message);
            });
        }

        /// <summary>
        /// Returns the tag names of an organisation. Both callbacks are invoked without null
        /// checks, so callers must pass non-null delegates.
        /// </summary>
        public void GetTagsInOrganisation(int organisationId, System.Action<IEnumerable<string>> onSuccess, System.Action<int, string> onFail)
        {

            var request = new HTTPRequest(new Uri(application.ServerURL + "/app/tags/" + organisationId), HTTPMethods.Get, (req, resp) =>
            {
                if (resp == null)
                {
                    onFail.Invoke(503, "No internet connection.");
                    return;
                }

                if (!resp.IsSuccess)
                {
                    onFail.Invoke(resp.StatusCode, resp.Message);
                    return;
                }

                // Select is lazy, so "name" values are read only when the caller enumerates the
                // result. For example, [{"name":"defence"},{"name":"attack"}] yields "defence"
                // then "attack". An element without "name" fails only at enumeration time, outside
                // this callback.
                onSuccess.Invoke(JArray.Parse(resp.DataAsText).Select(x => x["name"].ToString()));
            });

            authorizationService.AuthorizeAndSendRequest(request, result =>
            {
                onFail(result.StatusCode, result.Message);
            });

        }


        /// <summary>
        /// Maps one grouped entry. A "type" of "SINGLE" reads "articleInfo" as an article, "GROUP"
        /// reads "groupInfo" as a group, and any other value, including a missing one, throws
        /// ArgumentOutOfRangeException. For example,
        /// {"type":"GROUP","groupInfo":{"id":5,"name":"A"},"orderInGroup":2} becomes (2, 0, group
        /// 5).
        /// </summary>
        private (int orderInGroup, int groupId, OneOf<Article, ArticleGroup> articleOrGroup) jTokenToArticleOrArticleGroup(JToken token)
        {
            // A missing field reads as 0. A present value is parsed from its text, so a JSON null
            // (text "") or a non-numeric value throws FormatException.
            int getIntValue(JToken jToken)
            {
                if (jToken == null) return 0;

                return int.Parse(jToken.ToString());
            }

            OneOf<Article, ArticleGroup> articleOrGroup;
            switch ((string)token["type"])
            {
                case "SINGLE":
                    articleOrGroup = jTokenToArticle(token["articleInfo"]);
                    break;
                case "GROUP":
                    articleOrGroup = jTokenToArticleGrouping(token["groupInfo"]);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("Not expected group type: " + (string)token["type"]);
            }

            return (getIntValue(token["orderInGroup"]), getIntValue(token["parentGroupId"]), articleOrGroup);
        }

        /// <summary>
        /// Reads only the group's id and name. Its Articles2 children are not filled from this
        /// token.
        /// </summary>
        private OneOf<Article, ArticleGroup> jTokenToArticleGrouping(JToken token)
        {

            var group = new ArticleGroup();

            group.Uid = (int)token["id"];
            group.Name = (string)token["name"];

            return group;
        }

        /// <summary>
        /// Builds an Article from one reply object. "levels" and "previews" become string arrays,
        /// "files" supplies the animation, picture and video counts, and "author" supplies id, name
        /// and biography. The id, organisationId, file counts, author id and productionReady casts
        /// are to non-nullable types, so those fields are expected to be present.
        /// </summary>
        private Article jTokenToArticle(JToken token)
        {
            var article = new Article();
            article.Author = new Author();
            article.Name = (string)token["name"];
            article.Uid = (long)token["id"];
            article.OrganisationUid = (int)token["organisationId"];

            article.Description = (string)token["description"];
            article.ThumbnailUrl = (string)token["thumbnail"];
            article.Levels = ((JArray)token["levels"]).Select(x => (string)x).ToArray();
            article.PreviewUrl = ((JArray)token["previews"]).Select(x => (string)x).ToArray();
            article.AnimationCount = (int)token["files"]["animations"];
            article.PictureCount = (int)token["files"]["pictures"];
            article.VideoCount = (int)token["files"]["videos"];
            article.FastSpringUrl = (string)token["fastSpringUrl"];
            article.GoogleId = (string)token["googleId"];
            article.AppleId = (string)token["appleId"];
            article.Author.Id = (int)token["author"]["id"];
            article.Author.Name = (string)token["author"]["name"];
            article.Author.Biography = (string)token["author"]["biography"];
            // A missing "created" or "updated" falls back to new DateTime(1970, 1, 1), whose Kind
            // is Unspecified.
            if (token["created"] != null)
            {
                article.Created = DateTimeHelper.FromUnixTimeStampToUtcTime((long)token["created"]);
            }
            else
            {
                article.Created = new DateTime(1970, 1, 1);
            }
            if (token["updated"] != null)
            {
                article.LastUpdated = DateTimeHelper.FromUnixTimeStampToUtcTime((long)token["updated"]);
            }
            else
            {
                article.LastUpdated = new DateTime(1970, 1, 1);
            }

            // Price is set only when the value is not JSON null, otherwise the Article keeps its
            // default. The "price" key itself must exist, because .Type is read on it.
            if (token["price"].Type != JTokenType.Null)
            {
                article.Price = Convert.ToSingle(token["price"]);
            }
            // Convert.ToBoolean turns a missing "bought" (a null reference) into false.
            // productionReady uses a strict cast instead.
            article.Bought = Convert.ToBoolean(token["bought"]);
            article.ProductionReady = (bool)token["productionReady"];
            return article;
        }

        /// <summary>
        /// Builds {"article": {uid, name, description, keypoints, optional groupId, scenes,
        /// productionReady}}. For example, package uid 3 with one scene of uid 8 at 15 minutes and
        /// no group gives "scenes":[{"uid":8,"minutes":15}] and no groupId key.
        /// </summary>
        private JObject packageToJObject(Package package, Article article, IEnumerable<SceneInPackage> scenes, int? groupId = null)
        {

            JObject jObject = new JObject();

            JObject packageJson = new JObject();
            packageJson.Add("uid", package.Uid);
            packageJson.Add("name", package.Name);
            packageJson.Add("description", package.Description);
            packageJson.Add("keypoints", package.Keypoints);
            // When groupId is null, the key is left out entirely rather than sent as null.
            if (groupId != null)
            {
                packageJson.Add("groupId", groupId);
            }
            // Scenes are written in the order the sequence yields them, and an empty sequence
            // produces "scenes": [].
            JArray scenesArray = new JArray();
            foreach (SceneInPackage scene in scenes)
            {
                JObject sceneInPackage = new JObject();
                sceneInPackage.Add("uid", scene.Uid);
                sceneInPackage.Add("minutes", scene.Minutes);

                scenesArray.Add(sceneInPackage);
            }
            packageJson.Add("scenes", scenesArray);

            packageJson.Add("productionReady", article.ProductionReady);

            jObject.Add("article", packageJson);

            return jObject;
        }
    }
}
