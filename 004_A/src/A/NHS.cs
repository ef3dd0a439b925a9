/*
 * Declares a setter-shaped member for KGS, a SpecialName int getter and one parameterless void
 * method.
 */
namespace A
{
	internal interface NHS
	{
		[System.Runtime.CompilerServices.SpecialName]
		void CE(KGS S);
		void NE();
		[System.Runtime.CompilerServices.SpecialName]
		int PE();
	}
}
