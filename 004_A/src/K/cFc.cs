/*
 * Declares a lookup contract that returns a cHO for each Hg node through GP and a cFX for each Hd
 * edge through GF. It also supplies an int from Xc and read-only accessors for eight doubles, a
 * cHS, an int and an Xa.
 */
namespace k
{
	internal interface cFc
	{
		cHO GP(Hg node);
		
		cFX GF(Hd edge);
		
		int Xc();
		
		[System.Runtime.CompilerServices.SpecialName]
		double dk();
		
		[System.Runtime.CompilerServices.SpecialName]
		double dl();
		
		[System.Runtime.CompilerServices.SpecialName]
		double dm();
		
		[System.Runtime.CompilerServices.SpecialName]
		double dg();
		
		[System.Runtime.CompilerServices.SpecialName]
		double dh();
		
		[System.Runtime.CompilerServices.SpecialName]
		double di();
		
		[System.Runtime.CompilerServices.SpecialName]
		double dp();
		
		[System.Runtime.CompilerServices.SpecialName]
		double df();
		
		[System.Runtime.CompilerServices.SpecialName]
		cHS dj();
		
		[System.Runtime.CompilerServices.SpecialName]
		int de();
		
		[System.Runtime.CompilerServices.SpecialName]
		Xa @do();
	}
}
