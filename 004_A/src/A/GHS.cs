/*
 * Declares one parameterless SpecialName member that returns an IHS.
 */
namespace A
{
	internal interface GHS
	{
		[System.Runtime.CompilerServices.SpecialName]
		IHS F();
	}
}
