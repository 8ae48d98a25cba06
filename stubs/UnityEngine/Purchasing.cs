// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing service: it is not rebuilt. Initialize
// hands the listener the products that were added; no purchase is ever made here, so the game stays
// unpaid unless a test itself calls the listener's ProcessPurchase.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public interface IExtensionProvider { }

    public interface IStoreController
    {
        ProductCollection products { get; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public class ProductMetadata
    {
        public string localizedTitle = "", localizedDescription = "", localizedPriceString = "";
    }

    public class Product
    {
        public string id;
        public ProductType type;
        public ProductMetadata metadata = new ProductMetadata();
        public override string ToString() => id;
    }

    public class ProductCollection
    {
        public Product[] all { get; internal set; }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
        public PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public class IDs : IEnumerable
    {
        internal readonly Dictionary<string, string> storeIds = new Dictionary<string, string>();
        public void Add(string id, params string[] stores) { foreach (var s in stores) storeIds[s] = id; }
        public IEnumerator GetEnumerator() => storeIds.GetEnumerator();
    }

    public static class AppleAppStore { public const string Name = "AppleAppStore"; }
    public static class GooglePlay { public const string Name = "GooglePlay"; }
    public static class WinRT { public const string Name = "WinRT"; }
    public static class MacAppStore { public const string Name = "MacAppStore"; }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> products = new List<Product>();
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            // The store IDs are ignored and the title is set to the product ID, where Unity IAP
            // fills the metadata from the store.
            products.Add(new Product { id = id, type = type, metadata = new ProductMetadata { localizedTitle = id } });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        private class Controller : IStoreController, IExtensionProvider
        {
            public ProductCollection products { get; } = new ProductCollection();
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var controller = new Controller();
            controller.products.all = builder.products.ToArray();
            // The listener is called at once inside Initialize, where Unity IAP reports the result
            // later. OnInitializeFailed is never called here.
            listener.OnInitialized(controller, controller);
        }
    }
}
