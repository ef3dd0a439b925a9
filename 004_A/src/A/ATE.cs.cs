/*
 * Contract of two methods sharing the same FZE, WVE, GVE and YVE parameter list.
 */
namespace A
{

 	public interface ATE
	{
		void NE(FZE S, WVE P, GVE L, YVE T);
		void PE(FZE S, WVE P, GVE L, YVE T);
	}
}
