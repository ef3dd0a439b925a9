/*
 * Declares DS with the same FZE, WVE, GVE and YVE argument list as MRE.T.
 */
namespace A
{
	public interface MTE
	{
		void DS(FZE S, WVE P, GVE L, YVE T);
	}
}
