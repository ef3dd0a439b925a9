/*
 * Sums edge contributions for one node after d.Fk(). For each edge from sN.pe() that leads to a
 * different node, it takes the offset toward that neighbour, the edge's am() from vo and an
 * exponent, 1 by default, and passes offset · factor to d.HW.
 */
using System.Runtime.CompilerServices;

namespace E;

internal sealed class HSe : HHW {
	private int exponent = 1;

	[SpecialName]
	public int a() {
		return exponent;
	}

	[SpecialName]
	public void a(int b) {
		exponent = b;
	}

	public HBT HH(HBk b, HBX c, HBF d) {
		SN sN = b.h8();
		HBT h = b.h0();
		d.Fk();
		SH sH = sN.pe();
		while (sH.m) {
			HZ hZ = sH.s;
			SN sN2 = hZ.G(sN);
			if (sN2 != sN) {
				HSN hSN = c.d();
				HBk hBk = hSN.ve(sN2);
				double am = hSN.vo(hZ).am();
				HBT hBT = hBk.h0();
				double dx = hBT.ex() - h.ex();
				double dy = hBT.ez() - h.ez();
				double dz = hBT.e1() - h.e1();
				double distance = HHM.n(dx * dx + dy * dy + dz * dz, 14, 127);
				// Distances under 0.001 are skipped and a zero am() becomes 0.001, so no division
				// by zero occurs; exponent 2 with distance 4 and am 2 gives factor 4 / 4 = 1,
				// while exponent 1 ignores distance.
				if (!(distance < 0.001)) {
					if (am == 0.0) {
						am = 0.001;
					}
					double factor;
					switch (exponent) {
					case 1:
						factor = 1.0 / am;
						break;
					case 2:
						factor = distance / (am * am);
						break;
					default:
						factor = HSq.p(distance / am, exponent) / distance;
						break;
					}
					d.HW(dx * factor, dy * factor, dz * factor);
				}
			}
			sH.J();
		}
		return d;
	}
}
