/*
 * Internal contract of five methods; S and T each take a QR and an int.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	internal interface OVK
	{
		QR U();
		bool O();
		void F();
		void S(QR K, int Z);
		void T(QR K, int Z);
	}
}
