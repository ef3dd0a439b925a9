/*
 * Computes a per-node contribution from the node's e1 coordinate. The coordinate is negated,
 * multiplied by Dea.g(context.h(), power) and passed to e2 on the caller's DDn, which is then
 * returned. The nested NFH runs that step first and then, for nodes whose hw() is true, calls
 * hS(factor) on the same buffer.
 */
using System;

namespace S
{
	internal class DKD : DDH
	{
		public virtual DDu SS(DDj nodeState, DDe context, DDn force)
		{
			DDu position = nodeState.h0();
			// For example, e1 = 3 with Dea.g(...) = 2 passes -6, which is opposite in sign to e1
			// whenever Dea.g is positive.
			force.e2(-position.e1() * Dea.g(context.h(), power));
			return force;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual int b()
		{
			return power;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void a(int value)
		{
			power = value;
		}

		/// <summary>
		/// Exponent handed to Dea.g. It defaults to 1 and is read through b() and written through
		/// a(int).
		/// </summary>
		private int power = 1;

		public DKD()
		{
		}

		/// <summary>
		/// The state loop is entered at 4, which zeroes counter. Convert.ToString(value) is reached
		/// only through state 1 when ((key ^ salt) - 99 ^ counter) is 0, and state 5 returns
		/// result.
		/// </summary>
		internal static string S(int value, short key, char salt)
		{
			string result = null;
			int bound = 0;
			int counter = 0;
			char[] first = DLP.NBz.O;
			int[] second = XT.TA;
			int[] third = DMD.TP;
			char[] fourth = MP.OG.D;
			int state = 4;
			for (; ; )
			{
				switch (state)
				{
					case 0:
						result = Convert.ToString(value);
						state = third[248] - 54323;
						break;
					case 1:
						state = ((key ^ salt) - 99 ^ counter) == 0 ? 0 : second[2] - 28550;
						break;
					case 2:
						state = 1;
						break;
					case 4:
					case 8:
						counter = 0;
						state = 1;
						break;
					case 5:
						return result;
					case 6:
						counter++;
						bound = 663;
						state = 221 < bound / 3 - 140 ? 1 : fourth[543] - 41684;
						break;
					case 7:
						result = null;
						state = 6;
						break;
					case 9:
						state = 221 < bound / 3 - 140 ? 1 : fourth[543] - 41684;
						break;
					default:
						state = first[33] - 35473;
						break;
				}
			}
		}

		public sealed class NFH : DKD
		{
			[System.Runtime.CompilerServices.SpecialName]
			public double a()
			{
				return factor;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public void a(double value)
			{
				factor = value;
			}

			public override DDu SS(DDj nodeState, DDe context, DDn force)
			{
				// The base step runs first, so hS acts on a buffer that already holds the e1 term.
				base.SS(nodeState, context, force);
				if (nodeState.hw())
				{
					force.hS(factor);
				}
				return force;
			}

			private double factor = 1d;

			public NFH()
			{
			}
		}
	}
}
