/*
 * HH sets only the third component of e: minus the node's third coordinate times d.h() raised to
 * exponent through HSq.p, with exponent 1 by default. pDl also calls e.vv(scale) for nodes whose
 * hw() is true.
 */
using System.Runtime.CompilerServices;

namespace E;

internal class HSd : HHW {
	private int exponent = 1;

	public virtual HBT HH(HBk c, HBX d, HBF e) {
		HBT hBT = c.h0();
		double factor = HSq.p(d.h(), exponent);
		double e2 = -hBT.e1() * factor;
		e.e2(e2);
		return e;
	}

	[SpecialName]
	public virtual int b() {
		return exponent;
	}

	[SpecialName]
	public virtual void a(int c) {
		exponent = c;
	}

	public sealed class pDl : HSd {
		private double scale = 1.0;

		[SpecialName]
		public double a() {
			return scale;
		}

		[SpecialName]
		public void a(double c) {
			scale = c;
		}

		public override HBT HH(HBk c, HBX d, HBF e) {
			base.HH(c, d, e);
			if (c.hw()) {
				e.vv(scale);
			}
			return e;
		}
	}
}
