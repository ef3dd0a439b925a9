/*
 * Public contract with a read-only object property, R, and three methods that each take a VFK and
 * two YSK values.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	public interface ZSK
	{
		object R
		{
			get;
		}
		RH J(VH K, VFK Z, YSK I, YSK U, object O);
		XV M(TSK K, VFK Z, YSK I, YSK U);
		object G(RH K, VFK Z, YSK I, YSK U);
	}
}
