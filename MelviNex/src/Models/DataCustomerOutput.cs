/*
 * Carries a customer's id, name, token and info text as a plain property bag.
 */
using Newtonsoft.Json;

namespace MelviNex.Models
{
    internal class DataCustomerOutput
    {
        public int CustomerId { get; set; }
        public string CustomerName { get; set; }
        public string Token { get; set; }
        public string Info { get; set; }
    }
}
