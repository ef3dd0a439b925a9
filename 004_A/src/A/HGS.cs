/*
 * Declares an internal contract with a setter-shaped member for KGS, three SpecialName getters,
 * and bool and int queries keyed by KSE.
 */
namespace A
{
	internal interface HGS
	{
		[System.Runtime.CompilerServices.SpecialName]
		void F(KGS S);
		[System.Runtime.CompilerServices.SpecialName]
		bool V();
		[System.Runtime.CompilerServices.SpecialName]
		double I();
		[System.Runtime.CompilerServices.SpecialName]
		int Z();
		bool Q();
		void M();
		/// <summary>
		/// D and J return a bool, and H, U, O and G return an int, each for a single KSE argument.
		/// </summary>
		bool D(KSE S);
		bool J(KSE S);
		int H(KSE S);
		int U(KSE S);
		int O(KSE S);
		int G(KSE S);
	}
}
