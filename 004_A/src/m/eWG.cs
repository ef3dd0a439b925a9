/*
 * Stretches positions along one axis and compresses them along the other. The factor comes from
 * ratio and two values of context.d(). gg takes a vector from position.Rh with context.d().dj()
 * and writes the displacement that scales the vector's first component by factor and its second by
 * 1 / factor.
 */
using System;

namespace m
{
	
	internal sealed class eWG : eWL
	{
		private double ratio;

		public eea gg(eeJ source, eeR context, eei result)
		{
			eea position = source.h0();
			double factor = a(context);
			// A factor flagged by either check, or below 1e-7, produces no displacement, and
			// result is returned as passed.
			if (eDJ.ROT.O(factor, '̃', '̈') || eve.RhQ.j(factor, 290, 317) || factor < 1E-07)
			{
				return result;
			}
			position.Rh(context.d().dj(), result);
			// With factor 2 and a vector (10, 10) the result is (20 - 10, 5 - 10, 0) = (10, -5).
			result.gu(result.ex() * factor - result.ex(), result.ez() / factor - result.ez(), 0.0);
			return result;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public double a()
		{
			return ratio;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(double value)
		{
			ratio = value;
		}

		internal eWG(double value)
		{
			ratio = value;
		}

		internal eWG() : this(0.2)
		{
		}

		internal double a(eeR context)
		{
			return vU.x(ratio / (context.d().dg() / context.d().dh()), '\u0378', 871);
		}

		/// <summary>
		/// Yields either value or Math.Max(lower, value), chosen by comparing key and salt with
		/// counter; the step order comes from entries of shared tables.
		/// </summary>
		internal static double L(double lower, double value, short key, int salt)
		{
			double result = 0.0;
			int counter = 0;
			char[] startTable = OK.vU.yb;
			char[] returnTable = JG.yO;
			int[] stepTable = epC.yz;
			int[] jumpTable = xN.Oc.ya;
			int state = startTable[281] - 62459;
			while (true)
			{
				switch (state)
				{
					case 0:
					case 4:
						counter++;
						state = stepTable[196] - 39344;
						break;
					case 1:
						result = value;
						state = returnTable[518] - 44406;
						break;
					case 3:
					case 11:
						state = stepTable[196] - 39344;
						break;
					case 5:
						state = ((((key ^ salt) - 109) ^ counter) == 0) ? 8 : 1;
						break;
					case 7:
						return result;
					case 8:
						result = Math.Max(lower, value);
						state = 4;
						break;
					case 9:
						state = jumpTable[87] - 64840;
						break;
					case 10:
						state = 5;
						break;
					default:
						counter = 0;
						state = startTable[281] - 62459;
						break;
				}
			}
		}
	}
}
