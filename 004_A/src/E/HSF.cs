/*
 * Weights the vector from b.h7(): HX copies it into d, calls FW, passes (1 − h9) · num · factor to
 * vv and hands d to b.b, with factor 100 unless set.
 */
using System.Runtime.CompilerServices;

namespace E;

internal sealed class HSF : HSH {
	private double factor;

	internal HSF() : this(100.0) {
	}

	internal HSF(double b) {
		factor = b;
	}

	[SpecialName]
	public double a() {
		return factor;
	}

	[SpecialName]
	public void a(double b) {
		factor = b;
	}

	public void HX(HBe.pFR b, HBX c, HBF d) {
		if (b.h6() == 0.0) {
			return;
		}
		if (b.h9() == 1.0) {
			return;
		}
		double num = HHM.n(b.h6(), 423, 470);
		if (num == 0.0) {
			return;
		}
		HBT hBT = b.h7();
		if (hBT.eu()) {
			return;
		}
		d.Hy(hBT.ex(), hBT.ez(), hBT.e1());
		d.FW();
		// With h9 0.25, num 2 and factor 100, the value passed to vv is 0.75 · 2 · 100 = 150.
		d.vv((1.0 - b.h9()) * num * factor);
		b.b(d);
	}
}
