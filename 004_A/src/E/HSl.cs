/*
 * Gives a pull toward center for nodes near the edge of an area with radii radiusX and radiusY. HH
 * takes the offset from the node's h0() to center, divides its second part by radiusY / radiusX,
 * and writes nothing unless the node lies in the outer band of width margin. O returns a license
 * key through a state loop.
 */
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace E;

internal sealed class HSl : HHW {
	private double margin;

	private double radiusX;

	private double radiusY;

	private HBT center;

	public HSl() {
		center = new HHC();
	}

	[SpecialName]
	public double b() {
		return margin;
	}

	[SpecialName]
	public void b(double e) {
		margin = e;
	}

	[SpecialName]
	public double c() {
		return radiusX;
	}

	[SpecialName]
	public void c(double e) {
		radiusX = e;
	}

	[SpecialName]
	public double a() {
		return radiusY;
	}

	[SpecialName]
	public void a(double e) {
		radiusY = e;
	}

	[SpecialName]
	public HBT d() {
		return center;
	}

	[SpecialName]
	public void a(HBT e) {
		center = e;
	}

	public HBT HH(HBk e, HBX f, HBF g) {
		HBT h = e.h0();
		double i = radiusY / radiusX;
		double j = center.ex() - h.ex();
		double k = center.ez() - h.ez();
		k /= i;
		double l = HHM.n(j * j + k * k, 67, 50);
		double m = radiusX - margin;
		// No output without a positive margin and a positive inner radius m, or when l is below m;
		// past this check l ≥ m > 0, so l is never zero in the divisions below.
		if (margin <= 0.0 || m <= 0.0 || l < m) {
			return g;
		}
		// n grows from 0 at the inner radius by 1 per margin width: radiusX 100, margin 10 and l
		// 95 give m 90 and n 0.5. The second component is scaled back by i and the third is set to
		// 0.
		double n = (l - m) / margin;
		double o = j / l * n;
		double p = k / l * n;
		p *= i;
		g.ey(o);
		g.e0(p);
		g.e2(0.0);
		return g;
	}

	/// <summary>
	/// Returns e.LicenseKey or null, chosen by a state loop over f, g and shared static tables.
	/// </summary>
	internal static string O<T0>(T0 e, short f, char g) where T0 : License {
		object key = null;
		int j = 0;
		int k = 0;
		char[] tA = jF.tA;
		byte[] tl = Hoo.tl;
		int[] tQ = HCy.tQ;
		int[] bt = Gj.Iz.Bt;
		int[] tu = Zd.tu;
		int counter = 0;
		int state = tl[569];
		while (true) {
			switch (state) {
			case 0:
				key = null;
				state = bt[112] - 30477;
				break;
			case 1:
			case 3:
				return (string)key;
			case 2:
				state = ((f ^ g) - 111 ^ counter) == 0 ? tQ[48] - 6852 : 0;
				break;
			case 4:
			case 7:
				key = e.LicenseKey;
				state = tu[246] - 58385;
				break;
			case 6:
				counter++;
				j = 36;
				k = 6;
				state = 12 < j / 3 - k ? 2 : 1;
				break;
			case 8:
				counter = 0;
				state = tl[569];
				break;
			case 9:
				state = 12 < j / 3 - k ? 2 : 1;
				break;
			case 10:
				state = tQ[361] - 4558;
				break;
			default:
				state = tA[160] - 50772;
				break;
			}
		}
	}
}
