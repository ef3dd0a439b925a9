/*
 * Declares four parameterless SpecialName-marked members: two return double and two return nna.
 */
namespace l
{
	internal interface nDK
	{
		[System.Runtime.CompilerServices.SpecialName]
		double al();

		[System.Runtime.CompilerServices.SpecialName]
		double am();

		[System.Runtime.CompilerServices.SpecialName]
		nna an();

		[System.Runtime.CompilerServices.SpecialName]
		nna ao();
	}
}
