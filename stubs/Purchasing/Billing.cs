// Billing stand-in behind the UnityEngine.Purchasing stand-in (the platform's store, not rebuilt): prices come from
// Purchasing/prices.txt ("productIdEnding=price" lines); every purchase answers unpaid; restore finds nothing unless a test
// granted a product with GrantForTest. Answers always come on a later frame (Stubs.Loop.Later).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Stubs
{
    public static class Billing
    {
        private static readonly HashSet<string> owned = new HashSet<string>();

        static Billing()
        {
            Loop.OnReset += () => owned.Clear();
        }

        /// <summary>Test hook: the store reports this product as purchased (hasReceipt true, and ProcessPurchase
        /// on the next initialize or restore).</summary>
        public static void GrantForTest(string productId)
        {
            owned.Add(productId);
        }

        internal static bool IsOwned(string productId)
        {
            return productId != null && owned.Contains(productId);
        }

        /// <summary>Prices by product id from Purchasing/prices.txt beside the assemblies ('#' starts a comment).</summary>
        internal static Dictionary<string, decimal> LoadPrices()
        {
            var prices = new Dictionary<string, decimal>();
            string path = Path.Combine(AppContext.BaseDirectory, "Purchasing", "prices.txt");
            if (!File.Exists(path))
            {
                UnityEngine.Debug.LogWarning("Billing stand-in: no price list at " + path);
                return prices;
            }
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                int eq = line.IndexOf('=');
                if (line.Length == 0 || line.StartsWith("#") || eq <= 0) continue;
                decimal price;
                if (decimal.TryParse(line.Substring(eq + 1).Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out price))
                {
                    prices[line.Substring(0, eq).Trim()] = price;
                }
            }
            return prices;
        }

        internal static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Dictionary<string, decimal> prices = LoadPrices();
            var products = new List<Product>();
            bool anyAvailable = false;
            foreach (ProductDefinition d in builder.products)
            {
                decimal price = 0;
                bool known = false;
                foreach (KeyValuePair<string, decimal> entry in prices)
                    if (d.id.EndsWith("." + entry.Key)) { price = entry.Value; known = true; }
                anyAvailable |= known;
                products.Add(new Product(d, new ProductMetadata(price), known));
            }
            var controller = new Controller(listener, new ProductCollection(products.ToArray()));

            Loop.Later(0.1f, () =>
            {
                if (!anyAvailable)
                {
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                    return;
                }
                listener.OnInitialized(controller, controller);
                controller.ReportOwned();
            });
        }

        private class Controller : IStoreController, IExtensionProvider, IAppleExtensions
        {
            private readonly IStoreListener listener;

            public Controller(IStoreListener listener, ProductCollection products)
            {
                this.listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; private set; }

            /// <summary>
            /// Every purchase fails here, with PaymentDeclined when the product is available. The
            /// real store takes payment and calls ProcessPurchase when it succeeds.
            /// </summary>
            public void InitiatePurchase(Product product)
            {
                Loop.Later(0.1f, () =>
                {
                    if (product == null || !product.availableToPurchase)
                    {
                        listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                        return;
                    }
                    Console.WriteLine("[store] purchase of " + product.definition.id + ": payment declined");
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                });
            }

            public T GetExtension<T>() where T : IStoreExtension
            {
                return this is T ? (T)(object)this : default(T);
            }

            public void RestoreTransactions(Action<bool> callback)
            {
                Loop.Later(0.1f, () =>
                {
                    ReportOwned();
                    if (callback != null) callback(true);
                });
            }

            /// <summary>ProcessPurchase for every product a test granted.</summary>
            public void ReportOwned()
            {
                foreach (Product p in products.all)
                {
                    if (p.hasReceipt) listener.ProcessPurchase(new PurchaseEventArgs(p));
                }
            }
        }
    }
}
