// Stand-in for Unity IAP's ProductMetadata: a product's price as the store gives it.
using System.Globalization;

namespace UnityEngine.Purchasing {
    public class ProductMetadata {
        public decimal localizedPrice { get; private set; }
        public string localizedPriceString { get; private set; }
        public string isoCurrencyCode { get; private set; }

        internal ProductMetadata(decimal price, string isoCurrencyCode) {
            localizedPrice = price;
            localizedPriceString = isoCurrencyCode == null ? "" : price.ToString("0.00", CultureInfo.InvariantCulture) + " " + isoCurrencyCode;
            this.isoCurrencyCode = isoCurrencyCode;
        }
    }
}
