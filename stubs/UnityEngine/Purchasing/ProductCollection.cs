// Stand-in for Unity IAP's ProductCollection: the store's products.
namespace UnityEngine.Purchasing {
    public class ProductCollection {
        public Product[] all { get; private set; }

        internal ProductCollection(Product[] products) {
            all = products;
        }

        public Product WithID(string id) {
            foreach (Product product in all) {
                if (product.definition.id == id) {
                    return product;
                }
            }
            return null;
        }
    }
}
