/*
 * Declares a public contract of two methods over a GIM, an OYM and an EYM; UM also takes a TJM.
 */
namespace A
{
	public interface QYM
	{
		void SM(GIM M, OYM L, EYM O);

		void UM(GIM M, OYM L, EYM O, TJM T);
	}
}
