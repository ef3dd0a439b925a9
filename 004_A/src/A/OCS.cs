/*
 * Declares one parameterless SpecialName member that returns a bool.
 */
namespace A
{
	internal interface OCS
	{
		[System.Runtime.CompilerServices.SpecialName]
		bool S();
	}
}
