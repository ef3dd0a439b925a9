/*
 * Public contract in which H takes three NV values and D takes none.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	public interface YNZ
	{
		void H(NV K, NV Z, NV I);
		void D();
	}
}
