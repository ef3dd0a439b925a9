/*
 * Declares a setter-shaped member for AGS and two parameterless void methods.
 */
namespace A
{
	internal interface UHS
	{
		[System.Runtime.CompilerServices.SpecialName]
		void BE(AGS S);
		void EE();
		void SE();
	}
}
