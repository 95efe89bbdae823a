// Stand-in for Unity IAP (UnityEngine.Purchasing): a store with its own price catalogue that answers on the next frame and declines every payment unless a test calls StandardPurchasingModule.AnswerPaidForTests(true), which only the tests' assembly sees.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum PurchaseProcessingResult { Complete, Pending }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public ProductDefinition(string id) { this.id = id; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public bool availableToPurchase { get; internal set; }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        public Product[] all { get; internal set; }
        public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public interface IExtensionProvider { }
    public interface IPurchasingModule { }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule s_instance = new StandardPurchasingModule();
        internal static bool s_bAnswerPaid;

        public static StandardPurchasingModule Instance() { return s_instance; }

        /// <summary>
        /// Test setter: true makes the store answer purchases paid (through ProcessPurchase); false (the default) declines them.
        /// </summary>
        internal static void AnswerPaidForTests(bool bPaid) { s_bAnswerPaid = bPaid; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> m_products = new List<ProductDefinition>();

        /// <summary>
        /// The module argument is ignored in this stub, whereas Unity's builder takes its stores
        /// from that module.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule module) { return new ConfigurationBuilder(); }

        /// <summary>
        /// The product type is dropped in this stub; Unity keeps it in the product's definition.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            m_products.Add(new ProductDefinition(id));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new StandInStore(listener, builder.m_products);
            StandIn.NextFrame(store.AnswerInitialize);
        }
    }

    /// <summary>
    /// The store behind IStoreController. Its catalogue holds the ids it sells; other ids are not available.
    /// </summary>
    class StandInStore : IStoreController, IExtensionProvider
    {
        static readonly Dictionary<string, decimal> s_catalogue = new Dictionary<string, decimal>
        {
            { "gold_small", 0.99m }, { "gold_medium", 4.99m }, { "gold_large", 9.99m }, { "starter_pack", 2.99m },
        };
        static int s_iTransaction;

        readonly IStoreListener m_listener;
        readonly Dictionary<string, Product> m_pending = new Dictionary<string, Product>();
        bool m_bInFlight;
        public ProductCollection products { get; private set; }

        public StandInStore(IStoreListener listener, List<ProductDefinition> defs)
        {
            m_listener = listener;
            products = new ProductCollection { all = defs.Select(d => MakeProduct(d)).ToArray() };
        }

        static Product MakeProduct(ProductDefinition def)
        {
            decimal dPrice;
            bool bKnown = s_catalogue.TryGetValue(def.id, out dPrice);
            var meta = new ProductMetadata
            {
                localizedPriceString = bKnown ? dPrice.ToString(System.Globalization.CultureInfo.InvariantCulture) + " USD" : string.Empty,
            };
            return new Product { definition = def, metadata = meta, availableToPurchase = bKnown };
        }

        public void AnswerInitialize()
        {
            if (!products.all.Any(p => p.availableToPurchase))
            {
                m_listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            m_listener.OnInitialized(this, this);
        }

        public void InitiatePurchase(string productId)
        {
            Product product = products.WithID(productId);
            if (product == null || !product.availableToPurchase)
            {
                StandIn.NextFrame(() => m_listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable));
                return;
            }
            // One purchase at a time, and none of a product whose last purchase is still pending.
            if (m_bInFlight || m_pending.ContainsValue(product))
            {
                StandIn.NextFrame(() => m_listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending));
                return;
            }
            m_bInFlight = true;
            bool bPaid = StandardPurchasingModule.s_bAnswerPaid;
            StandIn.NextFrame(() => AnswerPurchase(product, bPaid));
        }

        void AnswerPurchase(Product product, bool bPaid)
        {
            m_bInFlight = false;
            if (!bPaid)
            {
                System.Console.WriteLine("[IAP] " + product.definition.id + ": payment declined");
                m_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            product.transactionID = "standin-" + (++s_iTransaction);
            product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"" + product.definition.id + "\"}";
            System.Console.WriteLine("[IAP] " + product.definition.id + ": paid, transaction " + product.transactionID);
            if (m_listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product }) == PurchaseProcessingResult.Pending)
            {
                m_pending[product.transactionID] = product;
            }
        }

        /// <summary>
        /// Finishes a purchase that ProcessPurchase left pending.
        /// </summary>
        public void ConfirmPendingPurchase(Product product)
        {
            if (product != null && product.transactionID != null && m_pending.Remove(product.transactionID))
            {
                System.Console.WriteLine("[IAP] " + product.definition.id + ": transaction " + product.transactionID + " confirmed");
            }
        }
    }
}
