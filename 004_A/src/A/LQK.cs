using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	internal interface LQK
	{
		void K(YFK K, ZR Z, ZR I);
		QR Z(YFK K, KV Z, ZR I, ZR U);
		void I(YFK K, ZR Z, ZR I);
	}
}
