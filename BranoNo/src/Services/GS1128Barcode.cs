/*
 * Plain data holder that GS1128Service fills with the decoded barcode fields.
 */
namespace BranoNo.Services
{
	public class GS1128Barcode
	{
		public string Info { get; set; }
		/// <summary>
		/// 0 before any date check, 1 date fine, 2 near expiry, 3 expired or date missing.
		/// </summary>
		public int InfoColor { get; set; }
		public string IZ_0102Opis { get; set; }
		public string IZ_01 { get; set; }
		public string IZ_02 { get; set; }
		public string IZ_17 { get; set; }
		public string IZ_10 { get; set; }
		public bool DateExceeded { get; set; }
	}
}
