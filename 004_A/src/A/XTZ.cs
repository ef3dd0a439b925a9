/*
 * Public contract of nine members, six of which take or return a QR, with doubles passed to F and
 * L.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	public interface XTZ
	{
		bool U
		{
			get;
		}
		bool O(QR K);
		void F(QR K, double Z);
		QR S();
		QR T
		{
			get;
		}
		void L(QR K, double Z);
		void H();
		double D(QR K);
		void P();
	}
}
