/*
 * Public contract with an object property and three methods that share a GAL and two WOL
 * arguments.
 */
namespace A
{
	public interface XOL
	{
		System.Object D
		{
			get;
		}

		SH G(BH W, GAL L, WOL M, WOL J, System.Object Z);

		EG F(KOL W, GAL L, WOL M, WOL J);

		System.Object U(SH W, GAL L, WOL M, WOL J);
	}
}
