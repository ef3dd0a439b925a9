/*
 * Internal contract: M, T and F return UND, while S, K and G return double, each from an int.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace A
{
	internal interface MKD
	{
		UND M(int I);

		UND T(int I);

		UND F(int I);

		double S(int I);

		double K(int I);

		double G(int I);

		int P(int I);

		QQQ O();

		void L(WIQ I);

		VQQ Z();
	}
}
