/*
 * Public contract with one void method, U, taking a YFK, an HXK, an NXK and a BXK.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	public interface UCK
	{
		void U(YFK K, HXK Z, NXK I, BXK U);
	}
}
