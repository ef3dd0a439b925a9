/*
 * Extends JU with one parameterless SpecialName getter that returns a ZSC.
 */
namespace A
{
	internal interface QSC : JU
	{
		[System.Runtime.CompilerServices.SpecialName]
		ZSC FE();
	}
}
