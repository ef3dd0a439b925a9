/*
 * Extends KU with a single SpecialName-marked void method that takes an nMK.
 */
namespace l
{
	internal interface nCi : KU
	{
		[System.Runtime.CompilerServices.SpecialName]
		void hb(nMK p0);
	}
}
