/*
 * Declares a public contract whose QI returns an ALM array from a GIM, a VMM and an int.
 */
namespace A
{
	public interface GEM
	{
		ALM[] QI(GIM M, VMM L, int O);
	}
}
