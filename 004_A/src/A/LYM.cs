/*
 * Declares a public contract of three methods over a GIM and an OYM; L also takes a PNM.
 */
namespace A
{
	public interface LYM
	{
		void M(GIM M, OYM L);

		void L(GIM M, OYM L, PNM O);

		void O(GIM M, OYM L);
	}
}
