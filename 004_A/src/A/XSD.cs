/*
 * Internal contract of seven methods; every method except V takes a Graph first, followed by ADQ,
 * int arrays, TEQ or BEQ arguments.
 */
using System.Collections;
using zaldaNia.jalsaTro.Algorithms;
namespace A
{
	internal interface XSD
	{
		bool O(Graph I, ADQ Q, ADQ D);

		void L(Graph I, int[] Q, int[] D);

		IComparer Z(Graph I, JIQ[] Q, int[] D);

		void U(Graph I, TEQ Q, bool D);

		void W(Graph I, TEQ Q, bool D);

		void R(Graph I, BEQ Q, TEQ D);

		void V();
	}
}
