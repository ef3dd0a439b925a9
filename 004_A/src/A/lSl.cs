/*
 * Declares an internal contract extending oD that returns lN, lb and two lD values and accepts Zj
 * and la values.
 */
namespace A
{
	internal interface lSl : oD
	{
		[System.Runtime.CompilerServices.SpecialName]
		lN em();
		[System.Runtime.CompilerServices.SpecialName]
		lb en();
		[System.Runtime.CompilerServices.SpecialName]
		void eo(Zj value);
		[System.Runtime.CompilerServices.SpecialName]
		void ep(la value);
		[System.Runtime.CompilerServices.SpecialName]
		lD h2();
		[System.Runtime.CompilerServices.SpecialName]
		lD h1();
	}
} // namespace A
