/*
 * Five-member sbyte enumeration valued 0 through 4, with 0 as default.
 */
namespace A
{
	public enum BWE : sbyte
	{
		S = 0,P = 1,L = 2,T = 3,R = 4
	}
}
