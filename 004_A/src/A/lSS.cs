/*
 * Declares an internal contract that extends KX with one method, g6, taking a Zj value.
 */
namespace A
{
	internal interface lSS : KX
	{
		[System.Runtime.CompilerServices.SpecialName]
		void g6(Zj value);
	}
} // namespace A
