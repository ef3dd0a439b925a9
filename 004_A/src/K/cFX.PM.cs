/*
 * Declares read-only accessors for two double values, al and am, and two cHO objects, an and ao.
 */
namespace k
{
	internal interface cFX
	{
		
		[System.Runtime.CompilerServices.SpecialName]
		double al();
		
		[System.Runtime.CompilerServices.SpecialName]
		double am();
		
		[System.Runtime.CompilerServices.SpecialName]
		cHO an();
		
		[System.Runtime.CompilerServices.SpecialName]
		cHO ao();
	}
}
