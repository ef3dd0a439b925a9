/*
 * Extends nOU with five members, all marked SpecialName: three take no argument and return a
 * value, two take one argument and return nothing.
 */
namespace l
{
	internal interface nCO : nOU
	{
		[System.Runtime.CompilerServices.SpecialName]
		Di d5();

		[System.Runtime.CompilerServices.SpecialName]
		void d6(nMK p0);

		[System.Runtime.CompilerServices.SpecialName]
		void d7(Ds p0);

		[System.Runtime.CompilerServices.SpecialName]
		DH d4();

		[System.Runtime.CompilerServices.SpecialName]
		DH d3();
	}
}
