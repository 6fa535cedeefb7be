/*
 * Log entry contract with identity, texts, user, LogType and file name; Models.Log implements it,
 * and IResult carries one alongside an item.
 */
namespace JWeightBarcode.IJLog
{
    public interface ILog
    {

        public int Id { get; set; }
        public string Code { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Details { get; set; }

        public string User { get; set; }

        public JWeightBarcode.Models.LogType LogType { get; set; }

        public string FileName { get; set; }


    }
}
