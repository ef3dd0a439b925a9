/*
 * Combines lookup methods taking a DH or a Dp with parameterless SpecialName-marked members that
 * return doubles, an int, an nnT and a pn.
 */
namespace l
{
	internal interface nDR
	{
		nna eB(DH p0);

		nDK el(Dp p0);

		int iM();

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
		nnT dj();

		[System.Runtime.CompilerServices.SpecialName]
		int de();

		/// <summary>
		/// The @ prefix lets the keyword do serve as this member's name.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		pn @do();
	}
}
