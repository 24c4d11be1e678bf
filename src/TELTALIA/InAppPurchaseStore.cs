/*
 * Connects the app to the Unity IAP store on Android and iOS, builds a product catalogue from
 * backend shop articles, and has the backend validate store orders before they are confirmed. The
 * constructor starts InitializeIAP without awaiting it, so BuyProduct refuses purchases until that
 * method has connected, fetched the articles (retrying without limit) and requested the products.
 * A purchase runs from BuyProduct to the store's OnPurchasePending or OnPurchaseFailed event, and
 * ends in CompletePurchase, HandleCompletitionErrors or OnPurchaseFailed, each of which calls
 * PurchaseEnded. _purchaseInProgress and _onPurchaseCompleted are shared state: they allow one
 * purchase at a time and decide whether result dialogs are shown.
 */
using GALLANIX;
using GALLANIX.Localization;
using GALLANIX.MVVM;
using TELTALIA.DataAccess;
using TELTALIA.Models;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Purchasing;

namespace TELTALIA
{
    public class InAppPurchaseStore : IInAppPurchaseStore
    {
        /// <summary>
        /// Package product ids are this prefix plus the article Uid, so article Uid 42 becomes
        /// "package.42"; InitializeIAP and BuyArticle must build the id the same way.
        /// </summary>
        private const string _packageIdPrefix = "package.";
        private const string _teltaliaSubscriptionId = "teltalia.subscription";
        private const string _iosTeltaliaSubscriptionId = "1";
        /// <summary>
        /// Base wait of the article fetch retry; ShowWarningDialog also passes it to the
        /// main-thread scheduler.
        /// </summary>
        private const int InitialFetchArticlesDelayMs = 1000;
        /// <summary>
        /// Upper bound of the retry wait: 5 * 60 * 1000 = 300000 ms.
        /// </summary>
        private const int MaxFetchArticlesDelayMs = 5 * 60 * 1000;

        private readonly ILogger<InAppPurchaseStore> _logger;
        private readonly IWarningDialogPresenter _warningDialogPresenter;
        private readonly ShopService _shopService;
        private readonly IUserSettings _userSettings;
        private readonly Localizator _localizator;
        private readonly IHCVApplication _teltaliaApplication;

        /// <summary>
        /// Callback of the purchase that BuyProduct started; CompletePurchase invokes it and
        /// PurchaseEnded clears it.
        /// </summary>
        private Action _onPurchaseCompleted;
        /// <summary>
        /// Set only by BuyProduct and cleared only by PurchaseEnded. Orders that arrive while it is
        /// false are still processed, but no dialogs are shown for them.
        /// </summary>
        private bool _purchaseInProgress = false;
        private StoreController storeController;

        /// <summary>
        /// True only when the app is not the mobile version and the runtime platform is iPhone or
        /// Android.
        /// </summary>
        public bool SupportsInAppStore => !_teltaliaApplication.IsMobileVersion && (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android);

        public bool IsInitialized { get; private set; }

        public InAppPurchaseStore(ILogger<InAppPurchaseStore> logger, IWarningDialogPresenter warningDialogPresenter, ShopService shopService, IUserSettings userSettings, Localizator localizator, IHCVApplication teltaliaApplication)
        {
            this._logger = logger;
            this._warningDialogPresenter = warningDialogPresenter;
            this._shopService = shopService;
            this._userSettings = userSettings;
            this._localizator = localizator;
            this._teltaliaApplication = teltaliaApplication;

            // The constructor does not await initialization, so IsInitialized stays false until
            // InitializeIAP reaches its end.
            if (SupportsInAppStore)
            {
                //Initialize IAP asynchronously.
                InitializeIAP();
            }
        }

        /// <summary>
        /// Runs as async void, so the constructor never observes its exceptions. IsInitialized
        /// becomes true only after the connection, the article fetch and the FetchProducts call. It
        /// does not wait for the OnProductsFetched result.
        /// </summary>
        private async void InitializeIAP()
        {

            // Initialize the Unity IAP service asynchronously and obtain the StoreController instance.
            storeController = UnityIAPServices.StoreController();

            // The handlers are attached before Connect, so events raised during or right after
            // connecting are not missed.
            storeController.OnPurchasePending += OnPurchasePending;
            storeController.OnStoreDisconnected += OnStoreDisconnected;
            storeController.OnPurchaseFailed += OnPurchaseFailed;
            storeController.OnProductsFetched += StoreController_OnProductsFetched;
            storeController.OnProductsFetchFailed += StoreController_OnProductsFetchFailed;

            await storeController.Connect();

            //Get articles from our backend.
            IEnumerable<Article> articles = await GetDrillStoreArticlesWithRetryAsync();

            //Based on these articles build up our catalogue.
            List<ProductDefinition> products = new List<ProductDefinition>();
            if (Application.platform == RuntimePlatform.Android)
            {
                // On Android the subscription uses the same string for its logical id and its
                // store-specific id.
                ProductDefinition subscription = new ProductDefinition(_teltaliaSubscriptionId, _teltaliaSubscriptionId, ProductType.Subscription);
                products.Add(subscription);
            }

            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // On iOS the same logical id maps to a separate App Store id, so BuySubscription
                // can use one id on both platforms.
                ProductDefinition subscription = new ProductDefinition(_teltaliaSubscriptionId, _iosTeltaliaSubscriptionId, ProductType.Subscription);
                products.Add(subscription);
            }

            foreach (Article article in articles)
            {
                // Articles without an id for the current store are left out of the catalogue;
                // CanBuyArticle applies the same test.
                if (Application.platform == RuntimePlatform.Android && !string.IsNullOrEmpty(article.GoogleId))
                {
                    // The store id is trimmed before use, while the logical id comes from the Uid
                    // so that it matches BuyArticle.
                    ProductDefinition productToPurchase = new ProductDefinition(_packageIdPrefix + article.Uid.ToString(), article.GoogleId.Trim(), ProductType.Consumable);
                    products.Add(productToPurchase);
                    _logger.LogTrace("Adding product with {id} and store specific id {storeSpecificId} to list of available products for Play Store.", productToPurchase.id, productToPurchase.storeSpecificId);
                }

                if (Application.platform == RuntimePlatform.IPhonePlayer && !string.IsNullOrEmpty(article.AppleId))
                {
                    ProductDefinition productToPurchase = new ProductDefinition(_packageIdPrefix + article.Uid.ToString(), article.AppleId.Trim(), ProductType.Consumable);
                    products.Add(productToPurchase);
                    _logger.LogTrace("Adding product with {id} and store specific id {storeSpecificId} to list of available products for App Store.", productToPurchase.id, productToPurchase.storeSpecificId);
                }
            }

            //Fetch this catalogue.
            storeController.FetchProducts(products);

            IsInitialized = true;
        }

        /// <summary>
        /// Get removes articles and retries in case of failures untill it finally succeeds.
        /// </summary>
        /// <returns></returns>
        private async Task<IEnumerable<Article>> GetDrillStoreArticlesWithRetryAsync()
        {
            // Counts failed attempts and sets the backoff exponent.
            int currentRetry = 0;

            while (true)
            {
                // Each attempt gets a new completion source, so a late callback from an earlier
                // attempt cannot complete a later one. TrySet ignores a second callback.
                TaskCompletionSource<IEnumerable<Article>> tcs = new TaskCompletionSource<IEnumerable<Article>>();
                try
                {
                    _logger.LogInformation("Fetching packages. Attempt number {currentRetry}", currentRetry);

                    _shopService.GetDrillStoreArticles(
                        articles =>
                        {
                            _logger.LogInformation("Sucesfylly fetched articles");
                            tcs.TrySetResult(articles);
                        },
                        (errorCode, errorMessage) =>
                        {
                            // Turning the error callback into an exception sends it to the catch
                            // block. That block also catches exceptions thrown directly by
                            // GetDrillStoreArticles.
                            tcs.TrySetException(new Exception("Failed to get articles: " + errorMessage));
                        }
                    );

                    IEnumerable<Article> result = await tcs.Task;
                    return result;
                }
                catch (Exception)
                {
                    // The wait doubles with each attempt: attempt 0 fails and waits 1000 * 2^-1 =
                    // 500 ms, then 1000, then 2000 and so on, up to 300000 ms.
                    var delay = (int)Math.Min(InitialFetchArticlesDelayMs * Math.Pow(2, currentRetry - 1), MaxFetchArticlesDelayMs);
                    currentRetry++;
                    await Task.Delay(delay);
                }
            }
        }

        private void StoreController_OnProductsFetchFailed(ProductFetchFailed obj)
        {
            // Logs the failure reason and the logical ids of every product that could not be
            // fetched.
            _logger.LogError("Fetching products failed with error '{message}'. Failed to fetch {products}", obj.FailureReason, string.Join(", ", obj.FailedFetchProducts.Select(x => x.id)));
        }

        private void StoreController_OnProductsFetched(List<Product> obj)
        {
            _logger.LogInformation("Fetching products succeeded.");
        }

        public void BuySubscription(Action purchaseCompleted)
        {
            BuyProduct(_teltaliaSubscriptionId, purchaseCompleted);
        }

        /// <summary>
        /// Unavailable articles get an untranslated dialog, and the completion callback is never
        /// called.
        /// </summary>
        public void BuyArticle(Article article, Action completed)
        {
            if (!CanBuyArticle(article))
            {
                ShowWarningDialog("Article not available", "The current article is not yet available for purchase.", false);
                return;
            }

            BuyProduct(_packageIdPrefix + article.Uid.ToString(), completed);
        }

        /// <summary>
        /// Returns true only when the article has an id for the current platform's store; on any
        /// other platform it returns false.
        /// </summary>
        public bool CanBuyArticle(Article article)
        {
            if (Application.platform == RuntimePlatform.Android && !string.IsNullOrEmpty(article.GoogleId))
            {
                return true;
            }

            if (Application.platform == RuntimePlatform.IPhonePlayer && !string.IsNullOrEmpty(article.AppleId))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Guards run in order: the store must be initialized, and no purchase may be running. Only
        /// then is the callback stored and the flag set, before PurchaseProduct, so a pending order
        /// raised right away sees the flag.
        /// </summary>
        private void BuyProduct(string productId, Action onPurchaseCompleted)
        {
            if (!IsInitialized)
            {
                ShowWarningDialog("Purchase Unavailable", "We're unable to connect to the store right now. Please check your internet connection or try again later.", false);
                return;
            }

            if (_purchaseInProgress == true)
            {
                ShowWarningDialog("Purchase in progress", "Processing previous purchase in progress. Please try again later.", false);
                return;
            }
            else
            {
                _onPurchaseCompleted = onPurchaseCompleted;
                _purchaseInProgress = true;
                _logger.LogInformation("Started puchasing product {productId} by user {userId}", productId, _userSettings.UserId);
                storeController.PurchaseProduct(productId);
            }
        }

        /// <summary>
        /// The returned task is discarded, so the store event returns at once while backend
        /// validation goes on asynchronously.
        /// </summary>
        private void OnPurchasePending(PendingOrder order)
        {
            OnPurchasePendingAsync(order);
        }

        private async Task OnPurchasePendingAsync(PendingOrder order)
        {
            // Sits outside the try block, so an exception while listing the products is not caught
            // here.
            _logger.LogInformation("Processing order for '{products}'", ProductsAsString(order));

            try
            {
                // A UserId of 0 is treated as no logged-in user. The order goes through
                // HandleCompletitionErrors, which never calls ConfirmPurchase, so it stays
                // unconfirmed.
                if (_userSettings.UserId == 0)
                {
                    _logger.LogError("Currently no user is logged in so I really do not know how to process this transaction.");
                    HandleCompletitionErrors(order);
                    return;
                }

                if (_userSettings.UserRight == UserRight.Player)
                {
                    _logger.LogInformation("Player users should not be able to prurchase anything so in this case also,I am not sure how to process this transaction.");
                    HandleCompletitionErrors(order);
                    return;
                }

                if (_purchaseInProgress)
                {
                    // The translated "validating receipt" dialog appears only for purchases
                    // started in this session through BuyProduct.
                    ShowWarningDialog("InApp_Purchase_Retreiving_And_Validating_Receit_Title", "InApp_Purchase_Retreiving_And_Validating_Receit_Message");
                }

                string receipt = order.Info.Receipt;
                // This flag tracks whether every cart item was validated. A single failure means
                // the order is not confirmed.
                bool sucesfullyProcessedAllProducts = true; //Whatever happens always finish the processing. So that user does not get stuck with a transaction.
                foreach (CartItem orderItem in order.CartOrdered.Items())
                {
                    ShopService.Response response = null;
                    // Subscription items are recognised by the logical id, not the store-specific
                    // id.
                    bool containsSubscription = orderItem.Product.definition.id == _teltaliaSubscriptionId;
                    if (Application.platform == RuntimePlatform.Android)
                    {
                        (string purchaseToken, string packageName) = GetPlayStoreData(order);
                        // Android validation sends the purchase token and package name from the
                        // receipt, along with the item's Play Store id.
                        response = containsSubscription
                            ? await _shopService.CompleteSubscriptionPurchaseForPlayStoreAsync(purchaseToken, packageName, orderItem.Product.definition.storeSpecificId)
                            : await _shopService.CompletePackagePurchaseForPlayStoreAsync(purchaseToken, packageName, orderItem.Product.definition.storeSpecificId);
                    }
                    else if (Application.platform == RuntimePlatform.IPhonePlayer)
                    {
                        (string receiptString, string txId) = GetAppStoreReceitData(order);
                        if (containsSubscription)
                        {
                            _logger.LogInformation("Processing transaction '{originalTransactionId}'", txId);
                        }

                        // Apple subscriptions are validated with the original transaction id.
                        // Packages are validated with the item's App Store id.
                        response = containsSubscription
                            ? await _shopService.CompleteSubscriptionPurchaseForAppleStoreAsync(receiptString, txId)
                            : await _shopService.CompletePackagePurchaseForAppleStoreAsync(receiptString, orderItem.Product.definition.storeSpecificId);
                    }
                    else
                    {
                        _logger.LogError("Platform '{platform}' does not support in app pruchase.", Application.platform);
                    }

                    // Counts as success when IsSuccessResponse accepts the response, which
                    // includes status 409. A null response means the platform branch sent nothing.
                    if (response == null || !IsSuccessResponse(response))
                    {
                        sucesfullyProcessedAllProducts = false;
                        _logger.LogError("Failed to process product '{productId}' with error '{statusCode}'", orderItem.Product.definition.id, response.StatusCode);
                    }
                    else
                    {
                        _logger.LogInformation("Sucesfully processed product purchase '{productId}' ", orderItem.Product.definition.id);
                    }
                }

                // The order is confirmed with the store only when every item passed. Otherwise it
                // stays unconfirmed.
                if (sucesfullyProcessedAllProducts)
                {
                    CompletePurchase(order);
                }
                else
                {
                    HandleCompletitionErrors(order);
                }
            }
            catch (Exception ex)
            {
                // Any exception during validation is handled like a failed validation, so the
                // purchase state is still reset.
                _logger.LogError(ex, "Failed to process order.");
                HandleCompletitionErrors(order);
            }
        }

        /// <summary>
        /// Shows the raw failure details untranslated, and only for purchases started here. It
        /// always calls PurchaseEnded, so a new purchase can start.
        /// </summary>
        public void OnPurchaseFailed(FailedOrder failedOrder)
        {
            if (_purchaseInProgress)
            {
                ShowWarningDialog("Purchase failed", "Purchase failed with error:" + failedOrder.Details, false);
            }

            _logger.LogError("Purchase failed with reason {reason}: {details} ", failedOrder.FailureReason, failedOrder.Details);
            PurchaseEnded();
        }

        public void OnStoreDisconnected(StoreConnectionFailureDescription args)
        {
            // Makes BuyProduct refuse purchases. Only the end of InitializeIAP sets the flag back
            // to true.
            IsInitialized = false;
            _logger.LogError("OnStoreDisconnected: {message}", args.Message);
        }

        /// <summary>
        /// Confirms the order with the store first. For a subscription, it sets the expiration to
        /// one month after the local time and saves it. Then it shows a translated dialog and
        /// invokes the stored callback before PurchaseEnded clears it.
        /// </summary>
        private void CompletePurchase(PendingOrder order)
        {
            storeController.ConfirmPurchase(order);
            _logger.LogInformation("Confiremd purchase of '{products}'", ProductsAsString(order));

            if (ContainsSubscription(order))
            {
                _userSettings.ExpirationDate = DateTime.Now.AddMonths(1);
                _userSettings.Save();

                if (_purchaseInProgress)
                {
                    ShowWarningDialog("Subscription_Purchase_Succesful_Title", "Subscription_Purchase_Succesful_Message");
                }
            }
            else
            {
                if (_purchaseInProgress)
                {
                    ShowWarningDialog("Package_Purchase_Succesful_Title", "Package_Purchase_Succesful_Message");
                }
            }

            _onPurchaseCompleted?.Invoke();

            PurchaseEnded();
        }

        /// <summary>
        /// Joins the logical ids of the cart items for log messages, for example "package.42,
        /// teltalia.subscription".
        /// </summary>
        private string ProductsAsString(PendingOrder order)
        {
            return string.Join(", ", order.CartOrdered.Items().Select(x => x.Product.definition.id));
        }

        /// <summary>
        /// Never calls ConfirmPurchase, so the store order stays unconfirmed. The failure dialog is
        /// chosen by whether the cart holds the subscription.
        /// </summary>
        private void HandleCompletitionErrors(PendingOrder order)
        {
            _logger.LogInformation("Failed purchase of '{products}'", ProductsAsString(order));

            if (_purchaseInProgress)
            {
                if (ContainsSubscription(order))
                {
                    ShowWarningDialog("Subscription_Purchase_Failure_Title", "Subscription_Purchase_Failure_Message");
                }
                else
                {
                    ShowWarningDialog("Package_Purchase_Failure_Title", "Package_Purchase_Failure_Message");
                }
            }

            PurchaseEnded();
        }

        /// <summary>
        /// Resets the shared purchase state. It is the last step on every path that ends a
        /// purchase.
        /// </summary>
        private void PurchaseEnded()
        {
            _purchaseInProgress = false;
            _onPurchaseCompleted = null;
        }

        private bool ContainsSubscription(PendingOrder order)
        {
            return order.CartOrdered.Items().Any(x => x.Product.definition.id == _teltaliaSubscriptionId);
        }

        /// <summary>
        /// The receipt JSON's "Payload" field is passed as the receipt string. The transaction id
        /// comes from the order's Apple info, not from the receipt.
        /// </summary>
        private (string receiptString, string transactionId) GetAppStoreReceitData(PendingOrder order)
        {
            JObject apple = JObject.Parse(order.Info.Receipt);
            var receiptString = apple["Payload"].ToString();
            var transactionId = order.Info.Apple.OriginalTransactionID;
            return (receiptString, transactionId);
        }

        /// <summary>
        /// Parses three levels of JSON: the receipt's "Payload" string holds JSON whose "json"
        /// string holds the purchaseToken and packageName fields.
        /// </summary>
        private (string purchaseToken, string packageName) GetPlayStoreData(PendingOrder order)
        {
            JObject googlePlayStoreData = JObject.Parse(order.Info.Receipt);
            JObject payload = JObject.Parse(googlePlayStoreData["Payload"].ToString());
            JObject json = JObject.Parse(payload["json"].ToString());
            return (json["purchaseToken"].ToString(), json["packageName"].ToString());
        }

        /// <summary>
        /// Posts the dialog to MainThreadTaskScheduler, passing InitialFetchArticlesDelayMs as the
        /// second argument. By default, title and message are localization keys; callers pass false
        /// to show literal text.
        /// </summary>
        private void ShowWarningDialog(string title, string message, bool useTranslations = true)
        {
            MainThreadTaskScheduler.ScheduleTask(() =>
            {
                _warningDialogPresenter.Show(useTranslations ? _localizator.GetTranslationByKey(title) : title, useTranslations ? _localizator.GetTranslationByKey(message) : message);
            }, InitialFetchArticlesDelayMs);
        }

        /// <summary>
        /// Treats status 409 like success, so an item the backend answers with 409 still lets the
        /// order be confirmed.
        /// </summary>
        internal static bool IsSuccessResponse(ShopService.Response respones)
        {
            return respones.IsSuccess || respones.StatusCode == 409;
        }
    }
}
