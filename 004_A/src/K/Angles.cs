using lW;

namespace k
{
	internal sealed class Angles
	{
		/// <summary>
		/// Adds two angles and maps the sum to a value between 0 and 2Pi
		/// </summary>
		public static double Add(double first, double second)
		{
			double sum = (first + second);
			// A single subtraction or addition is enough only while both inputs already lie in [0,
			// 2Pi), so the sum stays in [0, 4Pi); for example 5.0 + 2.0 = 7.0 becomes about 0.717.
			if (sum >= 6.2831853071795862)
			{
				sum -= 6.2831853071795862;
			}
			// Negative inputs can push the sum below zero, and one addition of 2Pi lifts it back
			// only when the sum is no smaller than -2Pi.
			if (sum < 0.0)
			{
				sum += 6.2831853071795862;
			}
			return sum;
		}


		public Angles()
		{
		}
	}
}
