/*
 * Cuts a float toward zero at a decimal digit: 2.678f with 2 digits gives 2.67.
 */
using System;

namespace BranoNo.Utilities
{
	public static class FloatHelpers
	{
		public static float Truncate(this float value, int digits)
		{
			double mult = Math.Pow(10.0, digits);
			double result = Math.Truncate(mult * value) / mult;
			return (float)result;
		}
	}
}
