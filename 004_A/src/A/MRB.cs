/*
 * For an int argument, P, U and R return an NPB, L, H and S a double, and D an int.
 */
using System.Runtime.CompilerServices;
namespace A
{
	internal interface MRB
	{
		NPB P(int G);
		NPB U(int G);
		NPB R(int G);
		double L(int G);
		double H(int G);
		double S(int G);
		int D(int G);
		[SpecialName]
		XGC F();
		void K(KGC G);
		WCC O();
	}
}
