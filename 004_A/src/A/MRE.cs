/*
 * Declares one member over FZE, WVE, GVE and YVE, the same shape that MLS repeats six times.
 */
namespace A
{
	public interface MRE
	{
		void T(FZE S, WVE P, GVE L, YVE T);
	}
}
