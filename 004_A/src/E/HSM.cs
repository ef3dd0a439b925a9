/*
 * Computes a contribution on the node in b from every other node of the graph in c.d() whose hx()
 * is false. Each one is scaled by c.b(), the offset between the two positions, the gap left after
 * subtracting both ia() values, and an exponent, 2 by default, and goes to e.HW.
 */
using System.Runtime.CompilerServices;

namespace E;

internal sealed class HSM : HHW {
	private int exponent = 2;

	[SpecialName]
	public int a() {
		return exponent;
	}

	[SpecialName]
	public void a(int b) {
		exponent = b;
	}

	public HBT HH(HBk b, HBX c, HBF e) {
		SN sN = b.h8();
		HBT h = b.h0();
		HSN hSN = c.d();
		double num = b.ia();
		So so = hSN.@do().Rt();
		while (so.m) {
			SN u = so.w;
			// The node skips itself, and a zero distance is skipped so no division by zero occurs.
			if (u != sN) {
				HBk hBk = hSN.ve(u);
				if (!hBk.hx()) {
					HBT hBT = hBk.h0();
					double dx = h.ex() - hBT.ex();
					double dy = h.ez() - hBT.ez();
					double dz = h.e1() - hBT.e1();
					double distance = HHM.n(dx * dx + dy * dy + dz * dz, 482, 403);
					if (distance != 0.0) {
						double num3 = hBk.ia();
						double gap = HHM.d(distance - (num + num3), 0.001, 433, 451);
						double strength = c.b();
						double factor;
						// Exponent 2 with strength 10, gap 5 and distance 2 gives 100 / (25 · 2) =
						// 2 per unit of offset; exponents other than 1 and 2 go through HSq.p.
						switch (exponent) {
						case 1:
							factor = strength / (gap * distance);
							break;
						case 2:
							factor = strength * strength / (gap * gap * distance);
							break;
						default:
							factor = HSq.p(strength / gap, exponent) / distance;
							break;
						}
						e.HW(dx * factor, dy * factor, dz * factor);
					}
				}
			}
			so.J();
		}
		return e;
	}
}
