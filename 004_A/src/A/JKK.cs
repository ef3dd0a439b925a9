/*
 * Public contract with one void method, Z, taking a YFK, an NXK and two HXK values.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	public interface JKK
	{
		void Z(YFK K, NXK Z, HXK I, HXK U);
	}
}
