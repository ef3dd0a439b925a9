/*
 * Declares a public contract of two methods with the same GIM, EYM, OYM and MYM parameters.
 */
namespace A
{
	public interface PUM
	{
		void EM(GIM M, EYM L, OYM O, MYM T);

		void TM(GIM M, EYM L, OYM O, MYM T);
	}
}
