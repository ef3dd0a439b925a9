/*
 * Public contract that produces a DH from a WOL and four doubles.
 */
namespace A
{
	public interface WTL
	{
		DH W(WOL W, double L, double M, double J, double Z);
	}
}
