/*
 * Declares two void members over FZE, WVE and GVE, and J, which returns a double.
 */
namespace A
{
	public interface XTE
	{
		void D(FZE S, WVE P, GVE L);
		double J(FZE S, XVE P, GVE L, KSE T, KSE R);
		void H(FZE S, WVE P, GVE L);
	}
}
