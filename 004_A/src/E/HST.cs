/*
 * Passes the node's h0() and c to Fo on the HBT from b.d().dj(), then returns c.
 */
namespace E;

internal sealed class HST : HHW {
	public HBT HH(HBk a, HBX b, HBF c) {
		HBT hBT = b.d().dj();
		hBT.Fo(a.h0(), c);
		return c;
	}
}
