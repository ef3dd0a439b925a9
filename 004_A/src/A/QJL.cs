/*
 * Declares an internal contract whose six methods take a Graph from the imported algorithms
 * namespace. D returns an IComparer, and R takes no arguments.
 */
using zaldaNia.jalsaTro.Algorithms;

using System.Collections;

namespace A
{
	internal interface QJL
	{
		bool K(Graph M, DLM L, DLM O);

		void I(Graph M, int[] L, int[] O);

		IComparer D(Graph M, RNM[] L, int[] O);

		void G(Graph M, OYM L, bool O);

		void P(Graph M, OYM L, bool O);

		void V(Graph M, EYM L, OYM O);

		void R();
	}
}
