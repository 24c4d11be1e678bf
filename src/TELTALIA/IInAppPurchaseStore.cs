using System;
using TELTALIA.Models;

namespace TELTALIA
{
    /// <summary>
    /// The device's in-app store: sells the coach licence and drill-store packages. The completion
    /// callback runs only once the backend has validated the receipt and the order is confirmed.
    /// </summary>
    public interface IInAppPurchaseStore
    {
        bool SupportsInAppStore { get; }
        bool IsInitialized { get; }
        void BuySubscription(Action purchaseCompleted);
        void BuyArticle(Article article, Action completed);
        bool CanBuyArticle(Article article);
    }
}
