/*
 * Supplies per-node child lists for HSy. Fy takes the graph from b.d().@do(), asks the subclass
 * for an HF through sv, and looks up the node's h8() with q, falling back to oC.B when either step
 * gives null.
 */
using System;
using System.Diagnostics;

namespace E;

internal abstract class HSj : HSy {
	protected abstract HF sv(Sk graph);

	protected override Sr Fy(HBk a, HBX b) {
		Sk sk = b.d().@do();
		HF hF = sv(sk);
		if (hF == null) {
			return oC.B;
		}
		Sr sr = (Sr)hF.q(a.h8());
		if (sr == null) {
			return oC.B;
		}
		return sr;
	}

	protected HSj() {
	}

	/// <summary>
	/// Returns null or the frames from a.GetFrames(), chosen by a state loop over b, c and shared
	/// static tables; the branch shared by states 2, 3, 5 and 8 also writes Ta.tY[59].
	/// </summary>
	internal static StackFrame[] P<T0>(T0 a, char b, char c) where T0 : StackTrace {
		Array frames = null;
		int f = 0;
		int g = 0;
		int[] table = ud.I;
		char[] tI = vj.tI;
		char[] be = vd.Be;
		int[] tu = Zd.tu;
		int counter = 0;
		int state = table[156] - 26703;
		while (true) {
			switch (state) {
			case 0:
				return frames as StackFrame[];
			case 1:
				state = be[104];
				break;
			case 2:
			case 3:
			case 5:
			case 8:
				if (state == 2) {
					counter++;
				}
				if (state == 2 || state == 5) {
					f = 1144;
					g = 109;
				}
				int limit = 286;
				int value = f / 4 - g;
				Ta.tY[59] = Ta.tY[59] & Ta.tY[117] & 29;
				state = limit < value ? tu[170] - 59483 : 0;
				break;
			case 4:
				state = ((c ^ b) - 16 ^ counter) == 0 ? 9 : tI[158] - 6226;
				break;
			case 6:
				frames = null;
				state = be[71] - 64447;
				break;
			case 7:
				counter = 0;
				state = table[156] - 26703;
				break;
			case 9:
				frames = a.GetFrames();
				state = 2;
				break;
			default:
				state = 7;
				break;
			}
		}
	}
}
