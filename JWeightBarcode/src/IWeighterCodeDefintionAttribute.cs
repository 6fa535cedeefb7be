/*
 * One field of a format: its letter run, first position and length.
 */
namespace JWeightBarcode
{
    public interface IWeighterCodeDefintionAttribute
    {
        string Value { get; set; }
        int Start { get; set; }
        int Length { get; set; }
    }
}
