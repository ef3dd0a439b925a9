/*
 * Lets a subclass choose the handler list for each node. ex builds a map with CS from the layout's
 * graph, looks the node up with u, and returns Ky.x when either the map or the entry is null. Two
 * static state loops follow: d may return a DateTime's Ticks and Q a string's characters, each
 * depending on key, salt and shared table entries.
 */
using System;

namespace S
{
	internal abstract class DKL : Dez
	{
		protected abstract Db CS(KX graph);
		protected override eI ex(DDj nodeState, DDe context)
		{
			KX graph = context.d().@do();
			Db map = CS(graph);
			if (map == null)
			{
				return Ky.x;
			}
			// The cast to eI throws InvalidCastException if the map holds another type for this
			// node.
			eI handlers = (eI)map.u(nodeState.h8());
			if (handlers == null)
			{
				return Ky.x;
			}
			return handlers;
		}

		protected DKL()
		{
		}

		/// <summary>
		/// Starts at state 4, which falls to the default branch and zeroes counter. Ticks is read
		/// in state 9 and state 11 returns result, which holds 0, 6 or the ticks depending on the
		/// path taken.
		/// </summary>
		internal static long d(ref DateTime time, short salt, int key)
		{
			long result = 0L;
			int counter = 0;
			int[] first = eP.qK.qS.TS;
			int[] second = Dn.Tr;
			char[] third = GR.Ka.N;
			byte[] fourth = eP.qu.Tj;
			int state = 4;
			for (; ; )
			{
				switch (state)
				{
					case 0:
					case 2:
					case 3:
					case 7:
					case 8:
						state = 10;
						break;
					case 1:
						{
							counter++;
							// salt * salt + salt is a product of consecutive integers, so parity
							// is 0 and the next state comes from fourth[359]. The following line
							// also copies a byte between shared tables.
							int parity = (salt * salt + salt) % 2;
							uI.B[238] = eP.qu.Tj[50];
							state = parity == 0 ? fourth[359] : 0;
							break;
						}
					case 6:
						result = 6L;
						state = 1;
						break;
					case 9:
						result = time.Ticks;
						state = third[149] - 27561;
						break;
					case 10:
						state = ((key ^ salt) - 32 ^ counter) == 0 ? second[177] - 60682 : 6;
						break;
					case 11:
						return result;
					default:
						counter = 0;
						state = first[134] - 21551;
						break;
				}
			}
		}

		internal static char[] Q<T0>(T0 text, short key, char salt) where T0 : class
		{
			char[] result = null;
			int counter = 0;
			int[] first = DuC.NHj.NN;
			char[] second = GR.Kj.TC;
			byte[] third = uI.B;
			int state = 3;
			for (; ; )
			{
				switch (state)
				{
					case 0:
						state = ((key ^ salt) - 87 ^ counter) == 0 ? third[290] / 8 : second[535] - 40729;
						break;
					case 1:
						state = (salt * salt + salt) % 2 == 0 ? 10 : 7;
						break;
					case 2:
						result = null;
						state = 11;
						break;
					case 3:
						counter = 0;
						state = 0;
						break;
					case 5:
						state = first[378] - 41314;
						break;
					case 6:
						// text is cast to string through object, so a non-string T0 that reaches
						// this state throws InvalidCastException.
						result = ((string)(object)text).ToCharArray();
						state = first[435] - 30688;
						break;
					case 7:
						state = 0;
						break;
					case 8:
					case 10:
						return result;
					case 11:
						counter++;
						state = (salt * salt + salt) % 2 == 0 ? 10 : 7;
						break;
					default:
						state = first[514] - 2444;
						break;
				}
			}
		}
	}
}
