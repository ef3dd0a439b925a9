/*
 * Declares three void members over FZE and GVE, and P also takes an ABE.
 */
namespace A
{
	public interface OVE
	{
		void S(FZE S, GVE P);
		void P(FZE S, GVE P, ABE L);
		void L(FZE S, GVE P);
	}
}
