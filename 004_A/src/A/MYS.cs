/*
 * Declares BE and CE, a setter and getter shaped pair over AGS, along with a setter-shaped int
 * member and two parameterless void methods.
 */
namespace A
{
	internal interface MYS
	{
		[System.Runtime.CompilerServices.SpecialName]
		void BE(AGS S);
		[System.Runtime.CompilerServices.SpecialName]
		void EE(int S);
		void SE();
		[System.Runtime.CompilerServices.SpecialName]
		AGS CE();
		void NE();
	}
}
