// Stand-in for Unity IAP's ConfigurationBuilder, StandardPurchasingModule and IDs.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule { }
}

namespace UnityEngine.Purchasing
{
    public class StandardPurchasingModule : IPurchasingModule
    {
        static StandardPurchasingModule _instance;
        StandardPurchasingModule() { }
        public static StandardPurchasingModule Instance() => _instance ??= new StandardPurchasingModule();
    }

    /// <summary>A product's id in given stores; this store uses the id for the first store it is given for.</summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> _byStore = new Dictionary<string, string>();
        public void Add(string id, params string[] stores) { foreach (var s in stores) _byStore[s] = id; }
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => _byStore.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ConfigurationBuilder
    {
        readonly List<ProductDefinition> _products = new List<ProductDefinition>();
        ConfigurationBuilder() { }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

        public HashSet<ProductDefinition> products => new HashSet<ProductDefinition>(_products);

        public ConfigurationBuilder AddProduct(string id, ProductType type) => AddProduct(id, type, null);

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            // The id in the first IDs entry is used whatever the platform, while Unity IAP uses
            // the id given for the store in use; with no IDs, the product id is used.
            string storeId = storeIDs?.Select(kv => kv.Value).FirstOrDefault() ?? id;
            _products.RemoveAll(p => p.id == id);
            _products.Add(new ProductDefinition(id, storeId, type));
            return this;
        }

        internal List<ProductDefinition> Definitions => _products;
    }
}
