/*
 * Rounds to 0 to 6 decimal places: P rounds down, L rounds up, and S rounds to nearest with
 * Math.Round's default midpoint-to-even rule.
 */
using System;
namespace A {
	internal static class SPC
	{
		
		private static readonly int[] PowersOfTen = new int[]{1, 10, 100, 1000, 10000,
			100000, 1000000};
		
		public static double P(double value, int digits)
		{
			double scaled = value * SPC.PowersOfTen[digits];
			double nearest = System.Math.Round(scaled);
			// A value already exact to digits stays as it is, and the floor does not drop it a
			// step, as it would with 0.29 * 100 = 28.999999999999996.
			if (nearest / SPC.PowersOfTen[digits] == value)
			{
				scaled = nearest;
			}
			scaled = System.Math.Floor(scaled);
			return scaled / SPC.PowersOfTen[digits];
		}
		
		public static double L(double value, int digits)
		{
			double scaled = value * SPC.PowersOfTen[digits];
			scaled = System.Math.Ceiling(scaled);
			return scaled / SPC.PowersOfTen[digits];
		}
		
		public static double S(double value, int digits)
		{
			return Math.Round(value, digits);
		}
	}
}
