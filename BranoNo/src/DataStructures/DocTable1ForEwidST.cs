/*
 * Carries three strings only, each null until a caller sets it.
 */
namespace BranoNo.DataStructures
{
    public class DocTable1ForEwidST
    {
        public string DocLocation { get; set; }
        public string DocDepartment { get; set; }
        public string DocPerson { get; set; }
    }
}
