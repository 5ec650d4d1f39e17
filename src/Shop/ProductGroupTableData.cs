using System.Collections.Generic;

namespace Shop
{
    /// <summary>
    /// A group of products of a shop, of which RandomCount are on sale at a time.
    /// </summary>
    public class ProductGroupTableData
    {
        public int GroupId;
        public int RandomCount = 1;
        public List<ProductTableData> Products = new List<ProductTableData>();

        public void AddProduct(ProductTableData inProduct)
        {
            Products.Add(inProduct);
        }
    }
}
