/*
 * Six-member sbyte enumeration valued 0 through 5 in order.
 */
namespace A
{
	public enum EPE : sbyte
	{
		S = 0,P = 1,L = 2,T = 3,R = 4,K = 5
	}
}
