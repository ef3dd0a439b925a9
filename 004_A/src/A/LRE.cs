/*
 * Declares one member that takes an FZE, a GVE and two WVE arguments.
 */
namespace A
{
	public interface LRE
	{
		void P(FZE S, GVE P, WVE L, WVE T);
	}
}
