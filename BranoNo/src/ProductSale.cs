/*
 * Plain data holder with a nullable float, an int and a string property.
 */
namespace BranoNo
{
    public class ProductSale
    {
        public float? CenaPC2Nowa { get; set; }
        public int Rabat { get; set; }
        public string ArtykulNiekompletny { get; set; }

    }

}
