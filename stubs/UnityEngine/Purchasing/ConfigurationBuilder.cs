// Stand-in for Unity IAP's ConfigurationBuilder: the products the game asks the store for.
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing {
    public class ConfigurationBuilder {
        private readonly IPurchasingModule _module;
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        private ConfigurationBuilder(IPurchasingModule module) {
            _module = module;
        }

        /// <summary>
        /// Only first is kept; unlike Unity IAP, the modules in rest are ignored.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) {
            return new ConfigurationBuilder(first);
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type) {
            products.Add(new ProductDefinition(id, type));
            return this;
        }

        public T Configure<T>() where T : IStoreConfiguration {
            return (T)_module;
        }
    }
}
