/*
 * Declares a single SpecialName-marked parameterless member that returns an object.
 */
namespace l
{
	internal interface nOO
	{
		[System.Runtime.CompilerServices.SpecialName]
		object gx();
	}
}
