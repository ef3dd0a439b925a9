/*
 * Declares a public contract with one method, ZI, over a GIM, an EYM and an OYM.
 */
namespace A
{
	public interface IEM
	{
		void ZI(GIM M, EYM L, OYM O);
	}
}
