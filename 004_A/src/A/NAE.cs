/*
 * Declares two void members over FZE, GVE and WVE, and TE also takes an XTE.
 */
namespace A
{
	public interface NAE
	{
		void LE(FZE S, GVE P, WVE L);
		void TE(FZE S, GVE P, WVE L, XTE T);
	}
}
