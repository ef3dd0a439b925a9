/*
 * Supplies per-node force lists to cTH from a map that subclasses build for each graph through hh,
 * keyed by the node's h8(). A missing map or a missing entry gives Pj.k rather than null.
 */
using System;

namespace k
{
	internal abstract class cTx : cTH
	{
		protected abstract MO hh(Ty graph);
		protected override TD CE(cNl node, cND context)
		{
			Ty graph = context.d().@do();
			MO map = hh(graph);
			if (map == null)
			{
				return Pj.k;
			}
			TD forces = (TD) map.k(node.h8());
			if (forces == null)
			{
				return Pj.k;
			}
			return forces;
		}
		protected cTx() : base()
		{
		}
		/// <summary>
		/// When key1 ^ key2 equals 69, the exception's StackTrace becomes the result; otherwise the
		/// result is null. key1 * key1 + key1 is always even, so the step after that always goes to
		/// the table-derived state.
		/// </summary>
		internal static string m<T0>(T0 exception, char key1, short key2) where T0 : Exception
		{
			IComparable result = null;
			int counter = 0;
			byte[] byteTable = Hk.II;
			char[] charTable = Nz.Ab.Iz;
			byte[] otherTable = Ec.H;
			int state = 1;
			while (true)
			{
				switch (state)
				{
					case 0:
					case 2:
					case 11:
						counter++;
						if ((key1 * key1 + key1) % 2 == 0)
						{
							state = charTable[51] - 60269;
						}
						else
						{
							state = 9;
						}
						break;
					case 4:
						if (((key2 ^ key1) - 69 ^ counter) == 0)
						{
							state = 8;
						}
						else
						{
							state = 5;
						}
						break;
					case 5:
						result = null;
						state = byteTable[7] - 118;
						break;
					case 6:
						state = 4;
						break;
					case 7:
					case 9:
						state = otherTable[51] - 7;
						break;
					case 8:
						result = exception.StackTrace;
						state = 11;
						break;
					case 10:
						return result as string;
					default:
						counter = 0;
						state = 4;
						break;
				}
			}
		}
	}
}
