/*
 * Declares five parameterless SpecialName getters: T returns an IHS, R returns a JU, K and F
 * return bools, and V returns an int.
 */
namespace A
{
	internal interface IHS
	{
		[System.Runtime.CompilerServices.SpecialName]
		IHS T();
		[System.Runtime.CompilerServices.SpecialName]
		JU R();
		[System.Runtime.CompilerServices.SpecialName]
		bool K();
		[System.Runtime.CompilerServices.SpecialName]
		bool F();
		[System.Runtime.CompilerServices.SpecialName]
		int V();
	}
}
