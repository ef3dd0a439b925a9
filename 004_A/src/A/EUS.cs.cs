/*
 * Internal contract of four methods pairing ABE values with ABE or ZSC arrays.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	
	internal interface EUS
	{
		void BE(ABE S, ABE[] P);
		void EE(ABE[] S, ABE P);
		void SE(ABE S, ZSC[] P, ZSC[] L);
		void CE(ABE S, ZSC[] P, ZSC[] L);
	}
}
