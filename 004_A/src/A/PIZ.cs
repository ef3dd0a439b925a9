/*
 * Public contract of three methods; XK returns the nested type OHZ.UHZ.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	public interface PIZ
	{
		void TK(QR K, NV Z);
		OHZ.UHZ XK(BV K, BV Z, YFK I, QR U, QNZ O);
		YNZ UK(OHZ K, YFK Z, QR I);
	}
}
