/*
 * Declares a public contract whose L takes a GIM, an OYM and two EYM values.
 */
namespace A
{
	public interface YJM
	{
		void L(GIM M, OYM L, EYM O, EYM T);
	}
}
