/*
 * Empty model class holding only a parameterless constructor.
 */
namespace JWeightBarcode.Models
{
    public class Formats
    {
        public Formats() { }
    }
}
