/*
 * Declares a public contract of three methods; G returns a double from a GIM, a TYM, an OYM and
 * two DLM values.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	public interface TJM
	{
		void D(GIM M, EYM L, OYM O);

		double G(GIM M, TYM L, OYM O, DLM T, DLM S);

		void P(GIM M, EYM L, OYM O);
	}
}
