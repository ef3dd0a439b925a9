/*
 * Static numeric helpers: an integer power by repeated squaring, an evenness test, and a deviation
 * computed from a count, a sum and a sum of squares.
 */
using System;

namespace M
{
	internal sealed class BBH
	{
		private BBH()
		{
		}

		/// <summary>
		/// Even exponents above 5 square the base and halve the exponent in place, while odd ones
		/// leave both the switch and the loop and recurse; b=6 gives (a²)³, and b=7 gives a·U(a²,
		/// 3).
		/// </summary>
		internal static double U(double a, int b)
		{
			while (true)
			{
				if (b < 0)
				{
					throw new ArgumentException("Negative exponents not allowed");
				}
				switch (b)
				{
				case 0:
					return 1.0;
				case 1:
					return a;
				case 2:
					return a * a;
				case 3:
					return a * a * a;
				case 4:
					return a * a * a * a;
				case 5:
					return a * a * a * a * a;
				default:
					if (!S(b))
					{
						break;
					}
					a *= a;
					b >>= 1;
					continue;
				}
				break;
			}
			return a * U(a * a, (b - 1) >> 1);
		}

		internal static bool S(long d)
		{
			return (d & 1) == 0;
		}

		internal static double Y(int i, double a, double b)
		{
			if (i == 0)
			{
				return 0.0;
			}
			if (i == 1)
			{
				return 0.0;
			}
			if (a == 0.0 && b == 0.0)
			{
				return 0.0;
			}
			// For values 1, 2, 3 (i=3, a=6, b=14), i·b−a² is 6, and the sample variance 6/(3·2)=1
			// goes to pI.B; results under 0.001 become 0.
			double num = (double)i * b - a * a;
			if (num < 0.0)
			{
				return 0.0;
			}
			double num2 = pI.B(num / ((double)i * (i - 1)), 'í', 159);
			if (num2 < 0.001)
			{
				return 0.0;
			}
			if (double.IsNaN(num2))
			{
				throw new ArgumentException("deviation is NaN");
			}
			return num2;
		}
	}
}
