/*
 * Internal contract of seven methods; six of them take a Graph from the imported Algorithms
 * namespace as their first argument.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	internal interface EKC
	{
		bool D(Graph K, QR Z, QR I);
		void P(Graph K, int[] Z, int[] I);
		System.Collections.IComparer W(Graph K, XV[] Z, int[] I);
		void V(Graph K, NXK Z, bool I);
		void R(Graph K, NXK Z, bool I);
		void J(Graph K, HXK Z, NXK I);
		void M();
	}
}
