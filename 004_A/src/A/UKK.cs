/*
 * Public contract with one void method, WC, taking a YFK, an HXK, an NXK and a BXK.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	public interface UKK
	{
		void WC(YFK K, HXK Z, NXK I, BXK U);
	}
}
