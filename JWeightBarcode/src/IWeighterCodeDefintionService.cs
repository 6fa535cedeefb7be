/*
 * Turns a list of format strings into barcode format definitions.
 */
using System.Collections.Generic;

namespace JWeightBarcode
{
    public interface IWeighterCodeDefintionService
    {

        List<IWeighterCodeDefintion> GetFromFormatCodes(List<string> formatCodes);
    }
}
