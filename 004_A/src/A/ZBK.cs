/*
 * Public contract with one method, CK, that returns a double for an OSK.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	public interface ZBK
	{
		double CK(OSK K);
	}
}
