/*
 * Holds a GfR and an original Graph with no behaviour of their own, plus a static CompareDates
 * driven by a state loop.
 */
using System;

namespace p
{
	internal sealed class GeR
	{
		internal GfR graph;

		internal zaldaNia.jalsaTro.Algorithms.Graph originalGraph;

		public GeR()
		{
		}

		/// <summary>
		/// States 0 and 11 store whether first is at or after second, state 9 stores false, and
		/// states 1 and 6 return the stored result; which path runs depends on value, seed, counter
		/// and lookup-table entries.
		/// </summary>
		internal static bool CompareDates(DateTime first, DateTime second, short value, int seed)
		{
			bool result = false;
			int square = 0;
			int counter = 0;
			char[] table1 = Wc.se.R;
			byte[] table2 = GiQ.qU;
			int[] table3 = Gub.gF;
			int state = 3;
			while (true)
			{
				switch (state)
				{
				case 0:
				case 11:
					result = first >= second;
					state = 10;
					break;
				case 1:
				case 6:
					return result;
				case 2:
					state = square % 2 != 0 ? 5 : table3[233] - 32501;
					break;
				case 3:
				case 7:
					counter = 0;
					state = 5;
					break;
				case 4:
					state = 5;
					break;
				case 5:
					switch ((value ^ seed) - 97 ^ counter)
					{
					case 0:
						state = table2[37] - table2[123];
						break;
					default:
						state = table1[300] - 54013;
						break;
					}
					break;
				case 9:
					result = false;
					state = 10;
					break;
				case 10:
					counter++;
					square = value * value;
					square = value + square;
					state = 2;
					break;
				default:
					state = 3;
					break;
				}
			}
		}
	}
}
