/*
 * Declares two lookups: T maps a KSE to an HVE, and L maps an ABE to a UVE.
 */
namespace A
{
	public interface GVE
	{
		HVE T(KSE S);
		UVE L(ABE S);
	}
}
