/*
 * Fills the buffer through force.Sx with three separate context.j().H(-1d, 1d) results, without
 * reading the node state. The static loop Y may return an exception's StackTrace, depending on key
 * and salt.
 */
using System;

namespace S
{
	internal sealed class DKe : DDH
	{
		public DDu SS(DDj nodeState, DDe context, DDn force)
		{
			force.Sx(context.j().H(-1d, 1d), context.j().H(-1d, 1d), context.j().H(-1d, 1d));
			return force;
		}

		public DKe()
		{
		}

		internal static string Y<T0>(T0 exception, int key, short salt) where T0 : Exception
		{
			string result = null;
			int bound = 0;
			int counter = 0;
			char[] first = GR.Kj.TC;
			char[] second = DDT.TT;
			byte[] third = uI.B;
			int state = 3;
			for (; ; )
			{
				switch (state)
				{
					case 0:
					case 7:
						result = exception.StackTrace;
						state = third[56] - third[234];
						break;
					case 1:
					case 8:
						// Also rewrites uI.B[114]. Then bound / 4 - 113 is 680 / 4 - 113 = 57, so
						// the comparison is false and state 5 returns result.
						uI.B[114] = (byte)((uint)uI.B[114] - (uint)GR.Kj.TC[202] & 67u);
						counter++;
						bound = 680;
						state = 170 < bound / 4 - 113 ? 4 : 5;
						break;
					case 3:
						counter = 0;
						state = 4;
						break;
					case 4:
						state = ((salt ^ key) - 104 ^ counter) == 0 ? first[423] - 56134 : 9;
						break;
					case 5:
						return result;
					case 6:
						state = 4;
						break;
					case 9:
						result = null;
						state = second[437] - 45045;
						break;
					case 10:
						state = 170 < bound / 4 - 113 ? 4 : 5;
						break;
					default:
						state = 3;
						break;
				}
			}
		}
	}
}
