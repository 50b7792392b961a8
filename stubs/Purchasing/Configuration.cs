// Stands in for the billing SDK Valdedor.Purchasing: the purchasing module and the configuration
// builder that lists the products to ask the store for, each under its store ids.
using System.Collections;
using System.Collections.Generic;

namespace Valdedor.Purchasing
{
    public class StandardPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

    public class IDs : IEnumerable<string>
    {
        readonly List<string> storeIds = new List<string>();

        public void Add(string id)
        {
            storeIds.Add(id);
        }

        public IEnumerator<string> GetEnumerator() => storeIds.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ConfigurationBuilder
    {
        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            return this;
        }
    }
}
