/*
 * Internal contract of four void methods, taking nothing, a KGS, an int or a PGS.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{

	internal interface BHS
	{
		void M();
		void D(KGS S);
		void J(int S);
		void H(PGS S);
	}
}
