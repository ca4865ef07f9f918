// Stand-in for Unity's in-app purchasing package (UnityEngine.Purchasing; engine package, not rebuilt), backed by a
// billing stand-in (Stubs.Billing): initialization answers on a later frame with the products the builder added and
// prices from Purchasing/prices.txt; every purchase is declined unpaid; nothing is owned unless a test grants it.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { NonConsumable }

    public enum PurchaseProcessingResult { Complete }

    public enum PurchaseFailureReason
    {
        ProductUnavailable, PaymentDeclined
    }

    public enum InitializationFailureReason { NoProductsAvailable }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static StandardPurchasingModule instance;

        private StandardPurchasingModule() { }

        public static StandardPurchasingModule Instance()
        {
            if (instance == null) instance = new StandardPurchasingModule();
            return instance;
        }
    }

    public class ConfigurationBuilder
    {
        private readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        private ConfigurationBuilder() { }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        /// <summary>The products added so far, in the order added.</summary>
        public IEnumerable<ProductDefinition> products { get { return definitions; } }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (definitions.Exists(d => d.id == id)) return this;
            definitions.Add(new ProductDefinition(id));
            return this;
        }
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id)
        {
            this.id = id;
        }

        public string id { get; private set; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(decimal localizedPrice)
        {
            this.localizedPrice = localizedPrice;
        }

        public decimal localizedPrice { get; private set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata, bool availableToPurchase)
        {
            this.definition = definition;
            this.metadata = metadata;
            this.availableToPurchase = availableToPurchase;
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        /// <summary>True when the store knows a price for it.</summary>
        public bool availableToPurchase { get; private set; }
        /// <summary>Only a product granted by a test's own call (Stubs.Billing.GrantForTest) has a receipt.</summary>
        public bool hasReceipt { get { return Stubs.Billing.IsOwned(definition.id); } }
    }

    public class ProductCollection
    {
        private readonly Product[] products;

        internal ProductCollection(Product[] products) { this.products = products; }

        public Product[] all { get { return products; } }

        public Product WithID(string id)
        {
            foreach (Product p in products)
            {
                if (p.definition.id == id) return p;
            }
            return null;
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }

        public Product purchasedProduct { get; private set; }
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public static class UnityPurchasing
    {
        /// <summary>Answers on a later frame: OnInitialized (then ProcessPurchase for each owned product), or
        /// OnInitializeFailed(NoProductsAvailable) when the store has a price for none of them.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Stubs.Billing.Initialize(listener, builder);
        }
    }
}
