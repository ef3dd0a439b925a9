/*
 * Internal contract over EQD values: P builds one from two doubles and O from an OR, while S and K
 * map an EQD to a double and G to an OR; four methods return IComparer.
 */
using System.Collections;
using zaldaNia.jalsaTro.Algorithms;
namespace A
{
	internal interface NQD
	{
		double S(EQD I);

		double K(EQD I);

		OR G(EQD I);

		EQD P(double I, double Q);

		EQD O(OR I);

		IComparer L();

		IComparer Z();

		IComparer U();

		int W(EQD I, EQD Q, EQD D);

		int R(OQD I, EQD Q);

		bool V(EQD I, EQD Q, EQD D);

		bool J(EQD I, EQD Q, EQD D);

		bool H(EQD I, EQD Q, EQD D);

		OQD IQ(EQD I, EQD Q);

		IComparer QQ();

		bool DQ(EQD[] I, EQD Q);
	}
}
