// Stand-in for Unity IAP v5 (UnityEngine.Purchasing: UnityIAPServices, StoreController and the product and
// order types): a store that answers unpaid. It connects and lists the products asked for, owns nothing, and
// fails every purchase. Only a test may make it deliver an order, through StoreController.PendingOrderInfoForTests.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Entry point of the purchasing services.
    /// </summary>
    public static class UnityIAPServices
    {
        public static StoreController StoreController()
        {
            return new StoreController();
        }
    }

    /// <summary>
    /// The store. Its events are raised during the call that causes them.
    /// </summary>
    public class StoreController
    {
        private readonly List<Product> _products = new List<Product>();

        /// <summary>
        /// Set by tests only: when not null, PurchaseProduct delivers a pending order carrying this info
        /// for a fetched product instead of failing. Nothing outside tests sets it.
        /// </summary>
        public static OrderInfo PendingOrderInfoForTests;

        public event Action<PendingOrder> OnPurchasePending;
        public event Action<StoreConnectionFailureDescription> OnStoreDisconnected;
        public event Action<FailedOrder> OnPurchaseFailed;
        public event Action<List<Product>> OnProductsFetched;
        public event Action<ProductFetchFailed> OnProductsFetchFailed;

        public Task Connect()
        {
            return Task.CompletedTask;
        }

        public void FetchProducts(List<ProductDefinition> products)
        {
            _products.AddRange(products.Select(definition => new Product(definition)));
            OnProductsFetched?.Invoke(_products.ToList());
        }

        public void PurchaseProduct(string productId)
        {
            Product product = _products.FirstOrDefault(candidate => candidate.definition.id == productId);
            if (PendingOrderInfoForTests != null && product != null)
            {
                OnPurchasePending?.Invoke(new PendingOrder(new Cart(product), PendingOrderInfoForTests));
                return;
            }
            OnPurchaseFailed?.Invoke(new FailedOrder(PurchaseFailureReason.PurchasingUnavailable, "No store can take a payment here."));
        }

        /// <summary>
        /// Nothing was charged, so there is nothing to finish with a store.
        /// </summary>
        public void ConfirmPurchase(PendingOrder order)
        {
        }
    }

    /// <summary>
    /// How a product is sold.
    /// </summary>
    public enum ProductType
    {
        Consumable,
        Subscription
    }

    /// <summary>
    /// A product id with the id the store knows it by.
    /// </summary>
    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
        }

        public string id { get; }

        public string storeSpecificId { get; }
    }

    /// <summary>
    /// A product listed by the store.
    /// </summary>
    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
        }

        public ProductDefinition definition { get; }
    }

    /// <summary>
    /// One product in an order.
    /// </summary>
    public class CartItem
    {
        internal CartItem(Product product)
        {
            Product = product;
        }

        public Product Product { get; }
    }

    /// <summary>
    /// The products of an order.
    /// </summary>
    public class Cart
    {
        private readonly List<CartItem> _items;

        internal Cart(Product product)
        {
            _items = new List<CartItem> { new CartItem(product) };
        }

        public IReadOnlyList<CartItem> Items()
        {
            return _items;
        }
    }

    /// <summary>
    /// The receipt of an order, and its Apple transaction.
    /// </summary>
    public class OrderInfo
    {
        public OrderInfo(string receipt, string appleOriginalTransactionId)
        {
            Receipt = receipt;
            Apple = new AppleOrderInfo(appleOriginalTransactionId);
        }

        public string Receipt { get; }

        public AppleOrderInfo Apple { get; }
    }

    /// <summary>
    /// The Apple part of an order's info.
    /// </summary>
    public class AppleOrderInfo
    {
        internal AppleOrderInfo(string originalTransactionId)
        {
            OriginalTransactionID = originalTransactionId;
        }

        public string OriginalTransactionID { get; }
    }

    /// <summary>
    /// An order the store has taken and waits to have confirmed.
    /// </summary>
    public class PendingOrder
    {
        internal PendingOrder(Cart cart, OrderInfo info)
        {
            CartOrdered = cart;
            Info = info;
        }

        public Cart CartOrdered { get; }

        public OrderInfo Info { get; }
    }

    /// <summary>
    /// Why a purchase failed.
    /// </summary>
    public enum PurchaseFailureReason
    {
        PurchasingUnavailable
    }

    /// <summary>
    /// A purchase that did not happen.
    /// </summary>
    public class FailedOrder
    {
        internal FailedOrder(PurchaseFailureReason failureReason, string details)
        {
            FailureReason = failureReason;
            Details = details;
        }

        public PurchaseFailureReason FailureReason { get; }

        public string Details { get; }
    }

    /// <summary>
    /// Products the store could not list.
    /// </summary>
    public class ProductFetchFailed
    {
        public string FailureReason { get; }

        public IEnumerable<ProductDefinition> FailedFetchProducts { get; }
    }

    /// <summary>
    /// Why the store connection was lost.
    /// </summary>
    public class StoreConnectionFailureDescription
    {
        public string Message { get; }
    }
}
