using System;
namespace A
{
	
	// <summary> Double precision rounding functions.
	// The values are rounded to a given number of decimal places. </summary>
	internal static class AUL
	{
		private static readonly int[] PowersOfTen = new int[]{1, 10, 100, 1000, 10000, 100000, 1000000};
		
		// <summary> A double precision rounding down function.
		// The value will be rounded down to the given accuracy. </summary>
		//   <return>double the rounded value </return>
		public static double L(double value, int digits)
		{
			// digits must be 0 to 6, or the table lookup throws. For example, L(2.567, 2) gives
			// floor(256.7) / 100 = 2.56, and L(-2.561, 2) gives -2.57.
			double scaled = value * PowersOfTen[digits];
			double nearest = System.Math.Round(scaled);
			if (nearest / PowersOfTen[digits] == value)
			{
				scaled = nearest;
			}
			scaled = System.Math.Floor(scaled);
			return scaled / PowersOfTen[digits];
		}
		
		// <summary> A double precision rounding up function.
		// The value will be rounded up to the given accuracy. </summary>
		//   <return>double the rounded value </return>
		public static double S(double value, int digits)
		{
			// S(2.561, 2) gives ceiling(256.1) / 100 = 2.57.
			double scaled = value * PowersOfTen[digits];
			scaled = System.Math.Ceiling(scaled);
			return scaled / PowersOfTen[digits];
		}
		
		// <summary> A double precision rounding to a determined decimal place function.
		// The value will be rounded to the nearest value of the given accuracy. </summary>
		//   <return>double the rounded value </return>
		public static double R(double value, int digits)
		{
			// Math.Round rounds midpoints to even by default, so R(2.5, 0) is 2.
			return System.Math.Round(value, digits);
		}
	}
}
