using System.Collections.Generic;

namespace Shop
{
    /// <summary>
    /// The products of one shop, in groups (built from ProductTableData).
    /// </summary>
    public class ShopProductTableData
    {
        public int ShopTypeId;
        public List<ProductGroupTableData> Groups = new List<ProductGroupTableData>();
    }
}
