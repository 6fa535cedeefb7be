// GS1 check of a GTIN-14 (mod 10, weights 3 and 1 from the left).
using System.Linq;

namespace BranoNo.Services
{
	public partial class GS1128Service
	{
		private static bool ValidateGtin(string gtin)
		{
			if (gtin == null || gtin.Length != 14 || !gtin.All(c => c >= '0' && c <= '9'))
				return false;
			int sum = 0;
			for (int i = 0; i < 13; i++)
				sum += (gtin[i] - '0') * (i % 2 == 0 ? 3 : 1);
			return (10 - sum % 10) % 10 == gtin[13] - '0';
		}
	}
}
