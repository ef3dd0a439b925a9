/*
 * Public contract with a read-only object property, T, and three methods that each take a YSK.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	public interface XSK
	{
		object T
		{
			get;
		}
		RH L(VH K, YSK Z, object I);
		XV H(GFK K, YSK Z);
		object D(RH K, YSK Z);
	}
}
