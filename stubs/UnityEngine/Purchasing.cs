// Stand-in for Unity IAP (UnityEngine.Purchasing), the members the game's UnityShop calls. Its store initialises at
// once and lists every product it was given, each at one test price; it declines every purchase (PaymentDeclined) and
// holds no receipt. Only a test's own call (UnityPurchasing.CompleteTestPurchase) may mark a product bought.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { NonConsumable }

    public enum InitializationFailureReason { }

    public enum PurchaseFailureReason { PaymentDeclined }

    public enum PurchaseProcessingResult { Complete }

    public interface IPurchasingModule { }

    public interface IExtensionProvider { }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    /// <summary>The products the game asks the store for.</summary>
    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> m_Products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            m_Products.Add(new ProductDefinition(id));
            return this;
        }
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id) { this.id = id; }
        public string id { get; private set; }
    }

    public class ProductMetadata
    {
        internal ProductMetadata(string priceString) { localizedPriceString = priceString; }
        /// <summary>The price with its currency sign, as the store shows it.</summary>
        public string localizedPriceString { get; private set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata) { this.definition = definition; this.metadata = metadata; }
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        /// <summary>True once the store holds a receipt for the product (only after a test's CompleteTestPurchase).</summary>
        public bool hasReceipt { get; internal set; }
    }

    public class ProductCollection
    {
        internal readonly Dictionary<string, Product> m_ById = new Dictionary<string, Product>();

        /// <summary>The product of that id, or null when the store does not list it.</summary>
        public Product WithID(string id)
        {
            Product product;
            m_ById.TryGetValue(id, out product);
            return product;
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
        public Product purchasedProduct { get; private set; }
    }

    public static class UnityPurchasing
    {
        /// <summary>The test store's one price for every product.</summary>
        const string TestPrice = "$0.99";

        static Store s_Store;

        /// <summary>
        /// Starts the store with the builder's products and answers the listener at once: OnInitialized with a
        /// controller listing them.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            s_Store = new Store(listener);
            foreach (var definition in builder.m_Products)
                s_Store.products.m_ById[definition.id] = new Product(definition, new ProductMetadata(TestPrice));
            listener.OnInitialized(s_Store, s_Store);
        }

        /// <summary>
        /// Test side only: only tests call this, never the game, the host or a setting. The store last initialised
        /// completes a purchase of the product as a store would: it keeps a receipt and hands the purchase to the
        /// game's ProcessPurchase.
        /// </summary>
        public static PurchaseProcessingResult CompleteTestPurchase(string productId)
        {
            Product product = s_Store.products.WithID(productId);
            product.hasReceipt = true;
            return s_Store.m_Listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        sealed class Store : IStoreController, IExtensionProvider
        {
            internal readonly IStoreListener m_Listener;
            readonly ProductCollection m_Products = new ProductCollection();

            internal Store(IStoreListener listener) { m_Listener = listener; }

            public ProductCollection products { get { return m_Products; } }

            /// <summary>Declines every purchase: the game hears OnPurchaseFailed(PaymentDeclined) and nothing is bought.</summary>
            public void InitiatePurchase(Product product)
            {
                m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }
        }
    }
}
