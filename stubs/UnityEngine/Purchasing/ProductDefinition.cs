// Stand-in for Unity IAP's ProductDefinition: a product's id and type (the store id is the same id).
namespace UnityEngine.Purchasing {
    public class ProductDefinition {
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }

        public ProductDefinition(string id, ProductType type) {
            this.id = id;
            storeSpecificId = id;
            this.type = type;
        }
    }
}
