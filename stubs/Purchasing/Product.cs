// Stands in for the billing SDK Valdedor.Purchasing: a product of the store and what it tells of it.
namespace Valdedor.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable
    }

    public class ProductMetadata
    {
        public string localizedPriceString;
    }

    public class Yodo1U3dProductData
    {
        public enum ProductTypeEnum
        {
            Consumables,
            NonConsumables
        }

        public ProductTypeEnum ProductType;
    }

    public class Product
    {
        public string id;
        public ProductMetadata metadata = new ProductMetadata();
        public Yodo1U3dProductData productData = new Yodo1U3dProductData();
    }
}
