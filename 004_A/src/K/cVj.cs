/*
 * Extends cyg with accessors that return an HK and two Hg values, and with members d6 and d7 that
 * accept a cVX and an Hj.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace k
{
	internal interface cVj : cyg
	{
		[System.Runtime.CompilerServices.SpecialName]
		HK d5();
		
		[System.Runtime.CompilerServices.SpecialName]
		void d6(cVX value);
		
		[System.Runtime.CompilerServices.SpecialName]
		void d7(Hj value);
		
		[System.Runtime.CompilerServices.SpecialName]
		Hg d4();
		
		[System.Runtime.CompilerServices.SpecialName]
		Hg d3();
	}
}
