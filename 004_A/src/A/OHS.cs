/*
 * Declares one parameterless SpecialName member that returns an object.
 */
namespace A
{
	internal interface OHS
	{
		[System.Runtime.CompilerServices.SpecialName]
		object K();
	}
}
