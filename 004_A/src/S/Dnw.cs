/*
 * Keeps the edge attribute lists in step when an edge is split into parts or parts are merged into
 * one edge. Each value is copied onto the working edges and onto their counterparts found through
 * original.H.
 */
namespace S
{
	internal sealed class Dnw : DjL
	{
		private eL specialEdges;

		private eL blockedEdges;

		private eL reflexiveEdges;

		private eL dummyEdges;

		private DuC original;

		public Dnw(DuC orgOPL, eL special, eL reflexive, eL blocked, eL dummy)
		{
			specialEdges = special;
			reflexiveEdges = reflexive;
			blockedEdges = blocked;
			dummyEdges = dummy;
			original = orgOPL;
		}

		/// <summary>
		/// Each part takes the special, reflexive and dummy values of edge, and each part's
		/// counterpart takes those of edge's counterpart. Blocking is copied only to parts[0] and,
		/// on the counterpart side, only to the last part's counterpart, which obj holds after the
		/// loop.
		/// </summary>
		public void wd(Dz edge, Dz[] parts)
		{
			bool flag = specialEdges.q(edge);
			bool flag2 = reflexiveEdges.q(edge);
			bool flag3 = blockedEdges.q(edge);
			int num = dummyEdges.m(edge);
			Dz dz = ((DLq)original).H(edge);
			bool flag4 = dz != null && specialEdges.q(dz);
			bool flag5 = dz != null && reflexiveEdges.q(dz);
			bool flag6 = dz != null && blockedEdges.q(dz);
			Dz obj = null;
			Dz[] array = parts;
			for (int i = 0; i < array.Length; i++)
			{
				Dz dz2 = array[i];
				obj = ((DLq)original).H(dz2);
				specialEdges.C(dz2, flag);
				specialEdges.C(obj, flag4);
				reflexiveEdges.C(dz2, flag2);
				reflexiveEdges.C(obj, flag5);
				dummyEdges.G(dz2, num);
				dummyEdges.G(obj, num);
			}
			if (flag6)
			{
				blockedEdges.C(obj, true);
			}
			if (flag3)
			{
				blockedEdges.C(parts[0], true);
			}
		}

		/// <summary>
		/// merged is blocked if any part is, and its counterpart is blocked if any part's
		/// counterpart is. The special, reflexive and dummy values come from parts[0] alone, so
		/// parts must not be empty. The dummy value of parts[0] is given to both merged and its
		/// counterpart.
		/// </summary>
		public void wf(Dz[] parts, Dz merged)
		{
			bool flag = false;
			bool flag2 = false;
			for (int i = 0; i < parts.Length; i++)
			{
				Dz dz = parts[i];
				Dz dz2 = ((DLq)original).H(dz);
				if (blockedEdges.q(dz))
				{
					flag = true;
				}
				if (blockedEdges.q(dz2))
				{
					flag2 = true;
				}
			}
			if (flag)
			{
				blockedEdges.C(merged, true);
			}
			if (flag2)
			{
				blockedEdges.C(((DLq)original).H(merged), true);
			}
			bool flag3 = specialEdges.q(parts[0]);
			bool flag4 = reflexiveEdges.q(parts[0]);
			int num = dummyEdges.m(parts[0]);
			Dz dz3 = ((DLq)original).H(parts[0]);
			bool flag5 = specialEdges.q(dz3);
			bool flag6 = reflexiveEdges.q(dz3);
			Dz dz4 = ((DLq)original).H(merged);
			specialEdges.C(merged, flag3);
			specialEdges.C(dz4, flag5);
			reflexiveEdges.C(merged, flag4);
			reflexiveEdges.C(dz4, flag6);
			dummyEdges.G(merged, num);
			dummyEdges.G(dz4, num);
		}

		/// <summary>
		/// These two events leave all the attribute lists unchanged.
		/// </summary>
		public void Se(Dz edge, DRG[] before, DRG[] after)
		{
		}

		public void Sd(Dz edge, DRG[] before, DRG[] after)
		{
		}

		internal static bool E<T0>(T0 text, ref bool result, int key, char seed) where T0 : class
		{
			bool value = false;
			int square = 0;
			int round = 0;
			byte[] bi = Kw.Bi.BF.TI;
			int[] array = DuC.NHj.NN;
			char[] tT = DDT.TT;
			char[] tC = GR.Kj.TC;
			char[] tz = Dna.Tz;
			int state = bi[230] - 243;
			while (true)
			{
				switch (state)
				{
				case 0:
					state = 8;
					break;
				case 1:
				case 5:
					return value;
				case 2:
				case 7:
					// value stays false unless the loop reaches case 2 or 7; cases 1 and 5 return
					// it.
					value = bool.TryParse((string)(object)text, out result);
					state = 4;
					break;
				case 3:
					value = false;
					state = tT[337] - 64533;
					break;
				case 4:
					round++;
					square = seed * seed;
					square = seed + square;
					state = tC[293] - 6124;
					break;
				case 6:
					state = ((square % 2 != 0) ? (tT[73] - 18409) : (tz[360] - 30089));
					break;
				case 8:
				case 10:
					state = ((((key ^ seed) - 118) ^ round) == 0) ? (array[530] - 29346) : 3;
					break;
				default:
					round = 0;
					state = bi[230] - 243;
					break;
				}
			}
		}
	}
}
