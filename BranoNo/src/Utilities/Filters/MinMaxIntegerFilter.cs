// Input filter that accepts a typed change only when the whole text stays an integer within [min, max].
using Android.Text;
using Java.Lang;

namespace BranoNo.Utilities.Filters
{
	public class MinMaxIntegerFilter : Object, IInputFilter
	{
		private readonly int min, max;

		public MinMaxIntegerFilter(int min, int max)
		{
			this.min = min;
			this.max = max;
		}

		public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
		{
			string text = dest.ToString();
			string result = text.Substring(0, dstart) + source.ToString().Substring(start, end - start) + text.Substring(dend);
			if (int.TryParse(result, out int value) && value >= min && value <= max)
				return null;
			return new String("");
		}
	}
}
