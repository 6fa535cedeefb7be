/*
 * Value holds the matched letters, such as "TTTTT"; Start is zero-based.
 */
namespace JWeightBarcode
{
    public class WeighterCodeDefintionAttribute : IWeighterCodeDefintionAttribute
    {
        public string Value { get; set; }
        public int Start { get; set; }
        public int Length { get; set; }
    }
}
