// A product as the API serves it (JSON, default property names).
namespace JRetailCommon.Models.StockItems
{
    public class StockItem
    {
        public string BarCode { get; set; }
        public string Name { get; set; }
        public decimal? SellingPrice { get; set; }
        public decimal? PurchasePrice { get; set; }
        public decimal? AmountInStock { get; set; }
        public string Index { get; set; }
        public string Unit { get; set; }
        public string UnitPrice { get; set; }
        public string Weight { get; set; }
        public decimal? Divider { get; set; }
    }
}
