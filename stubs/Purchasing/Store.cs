// Stands in for the billing SDK Valdedor.Purchasing: the store's products (its listing, Listing.txt)
// and the purchase call, which always answers unpaid. Only test code can make it pay.
using System;
using System.Collections.Generic;
using System.IO;

namespace Valdedor.Purchasing
{
    public static class Store
    {
        // Test-only switch: set by the tests (InternalsVisibleTo), never by the game.
        internal static bool answerPaid;

        static Dictionary<string, Product> products;

        /// <summary>The listed product with this id, or null.</summary>
        public static Product GetProduct(string id)
        {
            if (products == null)
            {
                products = new Dictionary<string, Product>();
                using var reader = new StreamReader(typeof(Store).Assembly.GetManifestResourceStream("Listing.txt"));
                for (string line; (line = reader.ReadLine()) != null;)
                {
                    string[] parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length < 3 || line.StartsWith("#")) continue;
                    var product = new Product { id = parts[0] };
                    product.metadata.localizedPriceString = parts[1];
                    product.productData.ProductType = parts[2] == "consumable"
                        ? Yodo1U3dProductData.ProductTypeEnum.Consumables
                        : Yodo1U3dProductData.ProductTypeEnum.NonConsumables;
                    products[product.id] = product;
                }
            }
            return id != null && products.TryGetValue(id, out Product found) ? found : null;
        }

        /// <summary>Asks the store to buy the product: true if it was paid.</summary>
        public static bool Purchase(Product product)
        {
            return answerPaid;
        }
    }
}
