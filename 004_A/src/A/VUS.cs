/*
 * Declares a member that takes an AGS and a SpecialName getter that returns a UBE; OXS extends
 * this interface.
 */
namespace A
{
	internal interface VUS
	{
		void KE(AGS S);
		[System.Runtime.CompilerServices.SpecialName]
		UBE Q();
	}
}
