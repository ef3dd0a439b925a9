/*
 * Internal contract with one parameterless method and three SpecialName methods that take a WBM,
 * an int and a UCM.
 */
namespace A
{
	internal interface BQM
	{
		void H();

		[System.Runtime.CompilerServices.SpecialName]
		void V(WBM W);

		[System.Runtime.CompilerServices.SpecialName]
		void S(int W);

		[System.Runtime.CompilerServices.SpecialName]
		void D(UCM W);
	}
}
